using Geometry;
using Utils;
using Dorvomex.RevitAsset.Asset;
using Geometry.Float;
using System.Collections.Generic;
using System.Linq;

namespace Dorvomex.RevitAsset
{
    /// <summary>
    /// A named room outline as read from a plan; filters match rooms by Name.
    /// </summary>
    public class RevitRoom
    {
        public Polygon2DWithHoles Shape { get; set; }
        public string Name;

        // empty constructor for JSON.Net
        public RevitRoom() { }

        public RevitRoom(Polygon2DWithHoles shape, string name)
        {
            Shape = shape;
            Name = name;
        }
    }

    /// <summary>
    /// This class defines the mirror, rotation and translation operations in 2D.
    /// </summary>
    public class Transform
    {
        public bool MirrorYZ { get; set; }
        public double Rotation { get; set; }
        public Point2D Translation { get; set; }

        public Transform(bool mirrorYZ, double rotation, Point2D translation)
        {
            MirrorYZ = mirrorYZ;
            Rotation = rotation;
            Translation = translation;
        }

        // empty constructor for JSON.Net
        public Transform() { }

        /// <summary>
        /// Records a turn by alpha about the anchor: the rotation grows by alpha and Translation
        /// turns about the anchor, so the record still places the asset where its geometry is.
        /// </summary>
        internal void Transforms(Point2D anchor, double alpha)
        {
            Rotation += alpha;
            Translation.Rotate(anchor, alpha);
        }

        /// <summary>
        /// Moves Translation in place. Translation must be set first; it is null after the empty
        /// constructor unless JSON sets it.
        /// </summary>
        internal void Transforms(Point2D vector)
        {
            Translation.Translate(vector);
        }
    }
}

namespace Dorvomex.RevitAsset.Filter
{
    // Filters for rooms

    /// <summary>
    /// Used to filter the areas of a certain room
    /// </summary>
    public class AreaFilter
    {
        /// <summary>
        /// By default the domain is 0 to max. Passes only checks filters whose Min is not almost
        /// zero, so this default turns the filter off.
        /// </summary>
        public Domain1D AreaDomain { get; set; } = new Domain1D(0, double.MaxValue);
    }

    /// <summary>
    /// A filter for the amount of a certain room in a plan
    /// </summary>
    public class AmountFilter
    {
        /// <summary>
        /// When On is true, a plan passes only if its count of this room equals one of the active
        /// amounts.
        /// </summary>
        public int Amount;
        public bool On;

        public AmountFilter(int amount, bool on)
        {
            Amount = amount;
            On = on;
        }
    }

    /// <summary>
    /// Filter for widths of rooms.
    /// </summary>
    public class WidthFilter
    {
        public Domain1D Domain { get; set; }

        public WidthFilter(Domain1D domain)
        {
            Domain = domain;
        }
    }

    /// <summary>
    /// Manages the room filters
    /// </summary>
    public class FilterManager
    {
        /// <summary>
        /// Null until GenerateRoomFilters runs or JSON fills it. Passes loops over it, so it must
        /// be set before Passes is called.
        /// </summary>
        public List<RoomFilter> RoomFilters { get; set; }

        public FilterManager()
        {
            // empty constructor for JSON.Net
        }

        /// <summary>
        /// Generates the room filters from a Library
        /// </summary>
        /// <param name="library">The Library</param>
        public void GenerateRoomFilters(Asset.Library library)
        {

            // If any asset has no room list, no filters are made and the list is left empty, so
            // Passes lets every plan through.
            if(library.Assets.Any(i => i.RevitRooms == null))
            {
                RoomFilters = new List<RoomFilter>();
                return;
            }
            // Get the names of rooms
            IEnumerable<string> roomNames = library.Assets.SelectMany(i => i.RevitRooms.Select(i => i.Name)).Distinct();

            // Initialize the amount filters
            // Iterate the roomNames
            List<RoomFilter> roomFilters = new();
            // Each room name found in any plan gets at most one RoomFilter.
            foreach (string roomName in roomNames)
            {
                // Get the amounts of this room per plan
                List<int> amounts = library.Assets.Select(i => i.RevitRooms.Count(i => i.Name == roomName)).Distinct().ToList();

                // If all the values are the same (e.g.: all plans contain 3 bathrooms) don't make a filter for these plans, because any filter will be invalid (because it will remove all plans).
                if(amounts.Count != 1)
                {
                    // Generate amount filter
                    List<AmountFilter> amountFilters = new();
                    foreach (int amount in amounts)
                    {
                        // A count of zero gets no AmountFilter. Once any amount is switched on,
                        // plans without this room fail.
                        if (amount != 0)
                        {
                            // New filters start switched off, so a freshly generated manager lets
                            // every plan through.
                            AmountFilter amountFilter = new(amount, false);
                            amountFilters.Add(amountFilter);
                        }
                    }

                    // Generate the two other filters
                    AreaFilter areaFilter = new();
                    // A width domain starting at 0 means this filter is off until Min is raised.
                    WidthFilter widthFilter = new(new Domain1D(0, double.MaxValue));


                    // Generate the RoomFilter
                    RoomFilter roomFilter = new(roomName, areaFilter, widthFilter, amountFilters);

                    // Add the roomFilter
                    roomFilters.Add(roomFilter);
                }
            }

            // Set the RoomFilters
            RoomFilters = roomFilters;
        }

        /// <summary>
        /// Checks whether an asset passes the roomFilters
        /// </summary>
        /// <param name="asset">The asset to check</param>
        /// <returns></returns>
        public bool Passes(Asset.Asset asset)
        {
            // If the asset has no rooms, it passes
            if (asset.RevitRooms is null)
            {
                // Checked before the filters are used, so a plan with no rooms passes even if
                // RoomFilters is null.
                return true;
            }

            // Activated amount filters give us a little more freedom. Check if these pass individually
            foreach(RoomFilter filter in this.RoomFilters)
            {
                // Check if any active amountFilters apply
                if(!filter.AmountFilters.None(i => i.On))
                {
                    // Get the amounts from the amountFilters
                    var amountsActive = filter.AmountFilters.Where(i => i.On).Select(i => i.Amount);

                    // Get the amounts of the assets
                    int amount = asset.RevitRooms.Count(i => i.Name == filter.Name);

                    // Check if the asset passes the amountFilter
                    if (!amountsActive.Contains(amount))
                    {
                        // Active amounts for the same room are combined with OR; different rooms
                        // are combined with AND. For example, active amounts 1 and 2 let a plan
                        // with 1 or 2 rooms pass, but not one with 3.
                        return false;
                    }
                }
            }

            // Check whether the areaFilters pass the rooms
            foreach (RoomFilter filter in this.RoomFilters.Where(i => !i.AreaFilter.AreaDomain.Min.AlmostEqualsZero()))
            {
                // Get the applicable rooms of this asset
                var rooms = asset.RevitRooms.Where(i => i.Name == filter.Name);

                // Apply the filter on these rooms i.e. for all rooms we can call the 'pass' function.
                if (!rooms.None())
                {
                    // If any of the rooms fails the filter
                    if (rooms.Any(i => (i.Shape.Area() < filter.AreaFilter.AreaDomain.Min)))
                    {
                        // Return false
                        return false;
                    }
                }
            }

            // Check whether the widthFilters pass the rooms
            foreach (RoomFilter filter in this.RoomFilters.Where(i => !i.WidthFilter.Domain.Min.AlmostEqualsZero()))
            {
                // Get the applicable rooms of this asset
                var rooms = asset.RevitRooms.Where(i => i.Name == filter.Name);

                // Apply the filter on these rooms i.e. for all rooms we can call the 'pass' function.
                if (!rooms.None())
                {
                    // Check the largest width. If this is insufficient, skip the plan.
                    foreach (RevitRoom room in rooms)
                    {
                        // Get the largest rectangular shape in the polygon
                        LargestRectangleInPolygonWithHolesCellGrid cellGrid = new(room.Shape);
                        // This must run before LargestRectanglePolygon is read. It is computed for
                        // every room with this name, so it can be slow on large plans.
                        cellGrid.LargestRectangle();

                        // Get the Line2D
                        var lines = cellGrid.LargestRectanglePolygon.ExplodeToLines();

                        // Check the lengths of this rectangle line
                        if (System.Math.Min(lines[0].Length(), lines[1].Length()) < filter.WidthFilter.Domain.Min)
                        {
                            // The smaller of two adjacent sides of the rectangle is taken as the
                            // room's usable width. For example, a 3000×2400 rectangle has a width
                            // of 2400.
                            return false;
                        }
                    }
                }
            }

            // All checks pass
            return true;
        }
    }

    /// <summary>
    /// Contains the filters for a room
    /// </summary>
    public class RoomFilter
    {
        /// <summary>
        /// Must match RevitRoom.Name exactly; names are compared with ordinal equality.
        /// </summary>
        public string Name { get; set; }
        public AreaFilter AreaFilter { get; set; }
        public WidthFilter WidthFilter { get; set; }
        public List<AmountFilter> AmountFilters { get; set; }

        public RoomFilter(string name, AreaFilter areaFilter, WidthFilter widthFilter, List<AmountFilter> amountFilters)
        {
            Name = name;
            AreaFilter = areaFilter;
            WidthFilter = widthFilter;
            AmountFilters = amountFilters;
        }
    }
}
