/*
 * Keeps or rejects plans by checking the rooms of a given function against optional area and size
 * bounds. Apply and the public Allows read the active filters, build each plan's internal rooms
 * once through InternalRoomGeometry, and then require every filter to pass. A filter only looks at
 * rooms whose normalized function equals its own. A plan with no room of that function passes that
 * filter. Area bounds compare the internal boundary area divided by 1,000,000. The minimum
 * dimension is the short side of the largest empty rectangle inside the room.
 */
using Geometry;
using Dorvomex.Entities;

namespace Dorvomex.PlanFiltering;

public class DimensionalFilter
{
    /// <summary>
    /// Polygon area is divided by this before it is compared with the square-meter bounds; for
    /// example, 12,000,000 becomes 12.
    /// </summary>
    private const double SquareMillimeterToSquareMeter = 1_000_000d;

    public DimensionalFilter(
        string roomFunction,
        double? minAreaSquareMeters,
        double? maxAreaSquareMeters,
        double? minDimensionMillimeters
    )
    {
        // Null becomes empty. The trimmed text keeps its casing for ToString, while matching uses
        // the normalized copy.
        RoomFunction = (roomFunction ?? "").Trim();
        NormalizedRoomFunction = NormalizeRoomFunction(RoomFunction);
        MinAreaSquareMeters = minAreaSquareMeters;
        MaxAreaSquareMeters = maxAreaSquareMeters;
        MinDimensionMillimeters = minDimensionMillimeters;
    }

    public string RoomFunction { get; }
    public string NormalizedRoomFunction { get; }
    public double? MinAreaSquareMeters { get; }
    public double? MaxAreaSquareMeters { get; }
    public double? MinDimensionMillimeters { get; }

    /// <summary>
    /// A filter with no bound set is dropped by ToActiveList, so it never affects a plan.
    /// </summary>
    public bool HasConstraints => MinAreaSquareMeters.HasValue || MaxAreaSquareMeters.HasValue || MinDimensionMillimeters.HasValue;

    public static string NormalizeRoomFunction(string roomFunction)
    {
        // This is the matching key for both filters and rooms, so "  Bedroom " and "bedroom"
        // compare equal.
        return (roomFunction ?? "").Trim().ToLowerInvariant();
    }

    public static List<Plan> Apply(IEnumerable<Plan> plans, IEnumerable<DimensionalFilter> filters)
    {
        var activeFilters = ToActiveList(filters);

        // With no active filters, null plans are still removed, but no room geometry is built.
        if (!activeFilters.Any())
        {
            return (plans ?? Enumerable.Empty<Plan>()).Where(plan => plan != null).ToList();
        }

        return (plans ?? Enumerable.Empty<Plan>())
            .Where(plan => plan != null && Allows(plan, activeFilters))
            .ToList();
    }

    public static bool Allows(Plan plan, IEnumerable<DimensionalFilter> filters)
    {
        var activeFilters = ToActiveList(filters);

        // Filters are checked before the null plan, so a null plan passes when no filter is
        // active.
        if (!activeFilters.Any())
        {
            return true;
        }

        if (plan == null)
        {
            return false;
        }

        // Room geometry is computed once per plan and shared by every filter.
        var rooms = InternalRoomGeometry.GetInternalRooms(plan);
        return activeFilters.All(filter => filter.Allows(rooms));
    }

    private static List<DimensionalFilter> ToActiveList(IEnumerable<DimensionalFilter> filters)
    {
        // Drops null filters, filters without bounds, and filters with a blank function, because
        // none of these could select or limit a room.
        return (filters ?? Enumerable.Empty<DimensionalFilter>())
            .Where(filter => filter != null && filter.HasConstraints && !string.IsNullOrWhiteSpace(filter.NormalizedRoomFunction))
            .ToList();
    }

    private bool Allows(IEnumerable<InternalRoom> rooms)
    {
        var roomsOfFunction = (rooms ?? Enumerable.Empty<InternalRoom>())
            .Where(room => MatchesFunction(room.RoomFunction))
            .ToList();

        if (!roomsOfFunction.Any())
        {
            // The filter constrains rooms of its function but does not require one to exist.
            return true;
        }

        return roomsOfFunction.All(Allows);
    }

    private bool Allows(InternalRoom room)
    {
        // On the Apply and Allows path every filter has constraints, so a room with no usable
        // internal boundary always fails.
        if (room == null || !room.HasInternalBoundary)
        {
            return !HasConstraints;
        }

        if (MinAreaSquareMeters.HasValue || MaxAreaSquareMeters.HasValue)
        {
            var areaSquareMeters = room.InternalBoundary.Area() / SquareMillimeterToSquareMeter;

            if (MinAreaSquareMeters.HasValue && areaSquareMeters < MinAreaSquareMeters.Value)
            {
                return false;
            }

            if (MaxAreaSquareMeters.HasValue && areaSquareMeters > MaxAreaSquareMeters.Value)
            {
                return false;
            }
        }

        if (MinDimensionMillimeters.HasValue)
        {
            // For example, a 2400 by 3100 rectangle gives 2400, which fails a minimum of 2500 mm.
            var largestRectangle = room.InternalBoundary.LargestEmptyRectangle(false);
            var shortSideMillimeters = largestRectangle.MinSize();

            if (shortSideMillimeters < MinDimensionMillimeters.Value)
            {
                return false;
            }
        }

        return true;
    }

    private bool MatchesFunction(string roomFunction)
    {
        return NormalizeRoomFunction(roomFunction) == NormalizedRoomFunction;
    }

    public override string ToString()
    {
        var constraints = new List<string>();

        if (MinAreaSquareMeters.HasValue)
        {
            constraints.Add($"min area {FormatNumber(MinAreaSquareMeters.Value)} m2");
        }

        if (MaxAreaSquareMeters.HasValue)
        {
            constraints.Add($"max area {FormatNumber(MaxAreaSquareMeters.Value)} m2");
        }

        if (MinDimensionMillimeters.HasValue)
        {
            constraints.Add($"min short side of largest internal rectangle {FormatNumber(MinDimensionMillimeters.Value)} mm");
        }

        // For example, this gives "Dimensional Filter (Bedroom: min area 9 m2, max area 14.5 m2)".
        var constraintText = constraints.Any() ? string.Join(", ", constraints) : "no constraints";
        return $"Dimensional Filter ({RoomFunction}: {constraintText})";
    }

    private static string FormatNumber(double value)
    {
        // Rounds to three decimals and drops trailing zeros, so 2.5000 prints as "2.5" and 3.0 as
        // "3".
        return Math.Round(value, 3).ToString("0.###");
    }
}
