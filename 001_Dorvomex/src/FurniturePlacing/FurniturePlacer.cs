using Dorvomex.Entities;
using Dorvomex.FurniturePlacing.FurnitureLivingPlacing;
using Dorvomex.Settings;

namespace Dorvomex.FurniturePlacing;

/// <summary>
/// Describes a furniture placer.
/// </summary>
public static class FurniturePlacer
{
    /// <summary>
    /// Performs placing of furniture into the plan.
    /// </summary>
    public static void Compute(Plan plan)
    {
        // Rooms without an entrance or with a function outside the implemented set keep their
        // existing options untouched.
        for (var i = 0; i < plan.Rooms.Length; i++)
        {
            // Задаём расстановки мебели.
            if (plan.Rooms[i].Entrance != null && Furnish.implementedFurnishing.Contains(plan.Rooms[i].RoomFunction))
                plan.Rooms[i].FurnitureDesigner.FurnitureOptions = GetRoomOptions(plan, i);
        }
    }

    /// <summary>
    /// Performs additional placing of furniture into the plan.
    /// </summary>
    public static void ComputeAdditionalOptions(Plan plan)
    {
        // Unlike Compute, this appends to the existing options, so calling it twice duplicates the
        // generated arrangements.
        for (var i = 0; i < plan.Rooms.Length; i++)
            ComputeAdditionalFurnishOptions(plan, i);
    }

    /// <summary>
    /// Добавить дополнительные расстановки мебели в помещении.
    /// </summary>
    /// <param name="plan">План.</param>
    /// <param name="roomIndex">Индекс помещения в плане.</param>
    public static void ComputeAdditionalFurnishOptions(Plan plan, int roomIndex)
    {
        // The same filter as Compute applies here, so only rooms Compute would furnish can gain
        // extra options.
        if (plan.Rooms[roomIndex].Entrance != null && Furnish.implementedFurnishing.Contains(plan.Rooms[roomIndex].RoomFunction))
        {
            // FurnitureOptions must already be non-null, so Compute should run before this for the
            // room.
            plan.Rooms[roomIndex].FurnitureDesigner.FurnitureOptions.AddRange(GetRoomOptions(plan, roomIndex));
        }
    }

    /// <summary>
    /// Компьютация расстановок мебели в помещении.
    /// </summary>
    /// <param name="plan">План.</param>
    /// <param name="roomId">Индекс комнаты в плане.</param>
    /// <returns>Список расстановок мебели.</returns>
    private static List<FurnitureSet> GetRoomOptions(Plan plan, int roomId) =>
        plan.Rooms[roomId].RoomFunction switch
        {
            "Living" => PlaceFurnitureLiving.Compute(plan, roomId),
            "Bed" => PlaceFurnitureBed.Compute(plan, roomId),
            "Bath" => PlaceFurnitureBath.Compute(plan, roomId),
            "WC" => PlaceFurnitureWC.Compute(plan.Rooms[roomId]),
            _ => new List<FurnitureSet>(),
        };
}
