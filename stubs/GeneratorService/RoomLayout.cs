// Part of the stand-in for the remote plan generator: computes the rooms of one request.
using Clipper2Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GeneratorService
{
    /// <summary>
    /// Cuts a request's outline into rooms across the longer side of its bounding box: Living takes
    /// one end over the full depth, the other programmed rooms share the rest as slabs, along a
    /// corridor when the depth allows one. Every slab is clipped to the outline, so the rooms tile
    /// it and neighbours share walls. TryIndex changes the Living end, its share, the corridor side
    /// and the order of the slabs, so two tries of one request differ.
    /// </summary>
    public static class RoomLayout
    {
        private const long CorridorWidth = 1200;
        private const long Grid = 10;
        private const double LivingWeight = 4500.0;

        /// <summary>
        /// Program count name, room function, and the nominal width in mm of each room along the
        /// cut; the widths are scaled together to fill the length.
        /// </summary>
        private static readonly (string Count, string Function, double Weight)[] ProgramRooms =
        {
            ("Beds", "Bed", 3000.0),
            ("Baths", "Bath", 1800.0),
            ("WC", "WC", 1200.0),
            ("Storage", "Storage", 1200.0),
            ("Kitchen", "Kitchen", 2400.0),
            ("WalkInCloset", "WalkInCloset", 1500.0),
            ("FuseBox", "FuseBox", 1200.0),
            ("Shaft", "Shaft", 1200.0),
        };

        /// <summary>
        /// Returns the Output JSON for a request JSON ({"body": Input}).
        /// </summary>
        public static string Answer(string requestJson)
        {
            JObject answer;
            try
            {
                answer = Compute((JObject)JObject.Parse(requestJson)["body"]);
            }
            catch (Exception e)
            {
                answer = Failure("The request could not be read: " + e.Message);
            }
            return answer.ToString(Formatting.None);
        }

        private static JObject Compute(JObject body)
        {
            var geometry = body["Geometry"];
            var outline = ReadPath(geometry["Boundary"]["Points"]);
            if (outline.Count < 3)
            {
                return Failure("The outline needs at least 3 points.");
            }
            var area = Math.Abs(Clipper.Area(outline));
            if (area == 0)
            {
                return Failure("The outline has no area.");
            }
            var entrance = ReadPoint(geometry["Entrance"]);
            var facades = (geometry["Facades"] as JArray ?? new JArray()).Select(f => ReadPath(f["Points"])).ToList();
            var program = body["Preferences"]["Program"];
            var tryIndex = Math.Abs((int?)body["Settings"]?["TryIndex"] ?? 0);

            var rooms = new Dictionary<string, List<Path64>>();
            foreach (var (function, rect) in Cut(outline, facades, program, tryIndex))
            {
                foreach (var piece in Clipper.Intersect(new Paths64 { rect }, new Paths64 { outline }, FillRule.NonZero))
                {
                    if (!rooms.TryGetValue(function, out var pieces))
                    {
                        pieces = new List<Path64>();
                        rooms[function] = pieces;
                    }
                    pieces.Add(piece);
                }
            }

            var roomsJson = new JObject();
            foreach (var room in rooms)
            {
                roomsJson[room.Key] = new JArray(room.Value.Select(p => new JObject { ["Points"] = PointsJson(p) }));
            }
            var snapped = ClosestOnOutline(outline, entrance);
            return new JObject
            {
                ["Succeeded"] = true,
                ["feedback"] = $"{rooms.Sum(r => r.Value.Count)} rooms on {area / 1000_000.0:0.##} m2.",
                ["errorCode"] = null,
                ["Rooms"] = roomsJson,
                ["Entrance"] = new JObject { ["X"] = snapped.X, ["Y"] = snapped.Y },
            };
        }

        /// <summary>
        /// The rectangles of the rooms, in plan coordinates, before clipping to the outline.
        /// </summary>
        private static List<(string Function, Path64 Rect)> Cut(Path64 outline, List<Path64> facades, JToken program, int tryIndex)
        {
            var bounds = Clipper.GetBounds(outline);
            var alongX = bounds.Width >= bounds.Height;
            long u0 = alongX ? bounds.left : bounds.top, u1 = alongX ? bounds.right : bounds.bottom;
            long v0 = alongX ? bounds.top : bounds.left, v1 = alongX ? bounds.bottom : bounds.right;
            Path64 Rect(long ua, long ub, long va, long vb) => alongX
                ? Clipper.MakePath(new long[] { ua, va, ub, va, ub, vb, ua, vb })
                : Clipper.MakePath(new long[] { va, ua, va, ub, vb, ub, vb, ua });

            var others = new List<(string Function, double Weight)>();
            foreach (var (count, function, weight) in ProgramRooms)
            {
                for (var i = 0; i < ((int?)program[count] ?? 0); ++i)
                {
                    others.Add((function, weight));
                }
            }

            var result = new List<(string, Path64)>();
            if (others.Count == 0)
            {
                result.Add(("Living", Rect(u0, u1, v0, v1)));
                return result;
            }
            var shift = tryIndex % others.Count;
            others = others.Skip(shift).Concat(others.Take(shift)).ToList();

            // Living goes to the end with more facade; odd tries take the other end.
            var middle = (u0 + u1) / 2.0;
            double facadeAtStart = 0.0, facadeAtEnd = 0.0;
            foreach (var facade in facades)
            {
                for (var i = 0; i + 1 < facade.Count; ++i)
                {
                    var length = Math.Sqrt(Math.Pow(facade[i + 1].X - facade[i].X, 2) + Math.Pow(facade[i + 1].Y - facade[i].Y, 2));
                    var mid = alongX ? (facade[i].X + facade[i + 1].X) / 2.0 : (facade[i].Y + facade[i + 1].Y) / 2.0;
                    if (mid < middle)
                    {
                        facadeAtStart += length;
                    }
                    else
                    {
                        facadeAtEnd += length;
                    }
                }
            }
            var livingAtStart = (facadeAtStart >= facadeAtEnd) == (tryIndex % 2 == 0);
            var livingWeight = LivingWeight + 300.0 * (tryIndex % 4);
            var othersWeight = others.Sum(o => o.Weight);
            var livingLength = Snap((u1 - u0) * livingWeight / (livingWeight + othersWeight));
            long r0 = livingAtStart ? u0 + livingLength : u0, r1 = livingAtStart ? u1 : u1 - livingLength;
            result.Add(("Living", livingAtStart ? Rect(u0, r0, v0, v1) : Rect(r1, u1, v0, v1)));

            long b0 = v0, b1 = v1;
            if (others.Count >= 2 && v1 - v0 >= 3 * CorridorWidth)
            {
                if ((tryIndex / 2) % 2 == 0)
                {
                    result.Add(("Circulation", Rect(r0, r1, v0, v0 + CorridorWidth)));
                    b0 = v0 + CorridorWidth;
                }
                else
                {
                    result.Add(("Circulation", Rect(r0, r1, v1 - CorridorWidth, v1)));
                    b1 = v1 - CorridorWidth;
                }
            }

            var start = r0;
            var done = 0.0;
            for (var i = 0; i < others.Count; ++i)
            {
                done += others[i].Weight;
                var end = i == others.Count - 1 ? r1 : r0 + Snap((r1 - r0) * done / othersWeight);
                if (end > start)
                {
                    result.Add((others[i].Function, Rect(start, end, b0, b1)));
                }
                start = end;
            }
            return result;
        }

        private static long Snap(double value) => (long)Math.Round(value / Grid) * Grid;

        private static Point64 ClosestOnOutline(Path64 outline, Point64 point)
        {
            var best = outline[0];
            var bestDistance = double.MaxValue;
            for (var i = 0; i < outline.Count; ++i)
            {
                var a = outline[i];
                var b = outline[(i + 1) % outline.Count];
                double dx = b.X - a.X, dy = b.Y - a.Y;
                var lengthSquared = dx * dx + dy * dy;
                var t = lengthSquared == 0 ? 0.0 : Math.Clamp(((point.X - a.X) * dx + (point.Y - a.Y) * dy) / lengthSquared, 0.0, 1.0);
                var candidate = new Point64((long)Math.Round(a.X + t * dx), (long)Math.Round(a.Y + t * dy));
                var distance = Math.Pow(candidate.X - point.X, 2) + Math.Pow(candidate.Y - point.Y, 2);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = candidate;
                }
            }
            return best;
        }

        private static Path64 ReadPath(JToken points) =>
            new Path64(points.Select(ReadPoint));

        private static Point64 ReadPoint(JToken point) =>
            new Point64((long)point["X"], (long)point["Y"]);

        private static JArray PointsJson(Path64 path) =>
            new JArray(path.Select(p => new JObject { ["X"] = p.X, ["Y"] = p.Y }));

        private static JObject Failure(string feedback) =>
            new JObject
            {
                ["Succeeded"] = false,
                ["feedback"] = feedback,
                ["errorCode"] = "InvalidRequest",
            };
    }
}
