/*
 * Command-line job that reads a floor plan JSON and builds a plan from its boundary, internal
 * walls, facades, entrance and rooms. It prints each room's function, area, door and first
 * furniture option, then counts of each kind of geometry in the drawing. With --predict the plan
 * is made with prediction on, and the room count line says the types were predicted. It returns 1
 * when arguments are missing, 2 when the walls don't enclose the given rooms, else 0.
 */
using System;
using System.IO;
using System.Linq;
using Dorvomex;
using Dorvomex.Library;
using Newtonsoft.Json;

namespace Example
{
    /// <summary>
    /// furnish &lt;floorplan.json&gt; [--predict]: makes a plan with doors, furniture and a drawing
    /// from a floor plan in the library's JSON form.
    /// </summary>
    public static class Furnish
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: furnish <floorplan.json> [--predict]");
                return 1;
            }
            // Contains scans every argument, but the file is always read from args[1], so
            // --predict has to come after the path.
            bool predict = args.Contains("--predict");
            Dorvomex.Settings.HP.modelDirectory = Path.Combine(AppContext.BaseDirectory, "models") + Path.DirectorySeparatorChar;

            LibraryFloorplan input = JsonConvert.DeserializeObject<LibraryFloorplan>(File.ReadAllText(args[1]));
            ParseInput parse = new ParseInput(input.Boundary, input.InternalWalls, input.Facades, input.Entrance.Point.ToIntPoint());
            // Functions and boundaries go in as two lists built in the order of input.Rooms, so
            // index i of each describes the same room.
            Dorvomex.Entities.Plan plan = parse.MakePlan(predict, input.Rooms.Select(r => r.RoomFunction).ToList(),
                input.Rooms.Select(r => r.Boundary).ToList());
            // Stops before any room is printed when parsing did not give the input rooms.
            if (!plan.Meta.ParsedInputToRoomsCorrectly)
            {
                Console.WriteLine("The walls do not enclose the given rooms.");
                return 2;
            }

            Console.WriteLine($"{plan.Rooms.Length} rooms{(predict ? " (types predicted)" : "")}");
            foreach (Dorvomex.Entities.Room room in plan.Rooms)
            {
                Console.WriteLine($"{room.RoomFunction}: {room.Boundary.Area() / 1e6:0.00} m2");
                if (room.Entrance != null)
                    Console.WriteLine($"  door {room.Entrance.DoorType} at ({room.Entrance.Point.X}, {room.Entrance.Point.Y})");
                // Only the first furniture option is printed; a room with none shows just its
                // function, area and door.
                var furniture = room.FurnitureDesigner.FurnitureOptions.FirstOrDefault();
                if (furniture == null)
                    continue;
                foreach (var p in furniture.Points)
                    Console.WriteLine($"  {p.FurnitureType} at ({p.Point.X}, {p.Point.Y})");
                // A corner item is printed as its line's start, the corner itself, followed by the
                // line's end, the direction it runs.
                foreach (var c in furniture.Corners)
                    Console.WriteLine($"  {c.FurnitureType} in corner ({c.Line.Start().X}, {c.Line.Start().Y}) towards ({c.Line.End().X}, {c.Line.End().Y})");
                foreach (var l in furniture.Polys)
                    Console.WriteLine($"  {l.FurnitureType} along {string.Join(" ", l.Polyline.Points.Select(q => $"({q.X}, {q.Y})"))}");
            }

            var d = plan.Drawing;
            Console.WriteLine($"drawing: {d.Walls.Count} walls, {d.InteriorWalls.Count} interior walls, {d.ExteriorWalls.Count} exterior walls, " +
                $"{d.Glass.Count} window glasses, {d.WindowFrames.Count} window frames, {d.Doors.Count} doors, " +
                $"{d.FurniturePoints.Count} furniture objects, {d.FurniturePolygons.Count} furniture polygons, {d.FurnitureLines.Count} furniture lines");
            return 0;
        }
    }
}
