/*
 * Places a door for each room of a plan, using a neural network to score candidate positions along
 * the walls a room shares with its neighbours. ComputeDoorOptions first builds each non-entrance
 * room's door lines. The raster is then filled at grid index 1, and PlaceDoors scores raster cells
 * along each line, picking one option and one point per room. Two later passes reread those scored
 * points: one moves one door per shared bedroom to another neighbour, and one turns a bathroom
 * door onto a public room when bedrooms outnumber bathrooms. Results are written into
 * Room.DoorDesigner and Room.Entrance, and the network is cached in a static field.
 */
using ClipperLib;
using Geometry;
using ML.NeuralNetwork;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Settings;

namespace Dorvomex.DoorPlacing;

public static class DoorPlacer
{
  /// <summary>
  /// Loaded lazily by GetNeuralNetwork and then shared by every room and every plan for the life of
  /// the process.
  /// </summary>
  private static NeuralNetwork neuralNetwork;

  private static NeuralNetwork GetNeuralNetwork()
  {
    string fileName = "door_predictor.json";
    // The model file is read only on the first call; later calls return the cached instance.
    if (neuralNetwork == null)
      neuralNetwork = IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + fileName, true);
    return neuralNetwork;
  }

  public static void Compute(Plan plan)
  {
    // The order matters: PlaceDoors needs the options built here, and the two bathroom passes
    // compare the scored points PlaceDoors leaves, possibly overwriting an Entrance it already
    // set.
    ComputeDoorOptions(plan);
    plan.Raster.FillRasterForDoorPlacing(plan, 1);
    PlaceDoors(plan);
    ResolveSharedBathroomDoors(plan);
    PlaceBathroomDoorToPublicRoom(plan);
  }

  private static void PlaceDoors(Plan plan)
  {
    // Grid index 1 and slice radius 6 are the same values the single-room Compute overload passes
    // to PlaceDoor.
    int indexGrid = 1;
    int sliceRadius = 6;
    for (int index = 0; index < plan.Rooms.Length; ++index)
      PlaceDoor(plan, index, indexGrid, sliceRadius);
  }

  private static void PlaceDoor(Plan plan, int roomIndex, int indexGrid, int sliceRadius)
  {
    // ComputeDoorOptions skips the entrance room, so its door is taken from plan.Entrance instead
    // of being scored.
    if (roomIndex == plan.EntranceRoomIndex)
    {
      PlaceEntranceDoor(plan, plan.Rooms[roomIndex]);
    }
    else
    {
      Room room = plan.Rooms[roomIndex];
      List<PFLine> doorLines = room.DoorDesigner.DoorOptions.Select(i => i.Line).ToList();
      // With no options the room keeps no Entrance, and its PreferredDoorOptionIndex is left as it
      // was.
      if (!doorLines.Any())
        return;
      bool inwards = CustomSettingsPresenter.CustomSettings.InwardFacingDoor(room.RoomFunction);
      // A single short option skips the network: the door goes at the line's centre, and a point
      // scored 1.0 is recorded so the later bathroom passes still find a scored point. A single
      // option longer than 400.0 falls through to raster scoring.
      if (doorLines.Count == 1)
      {
        room.DoorDesigner.PreferredDoorOptionIndex = 0;
        if (doorLines[0].Length() <= 400.0)
        {
          int indexConnectingRoom = room.DoorDesigner.DoorOptions[0].IndexConnectingRoom;
          // Doors opening outwards are guided by the connecting room's boundary, inward ones by
          // the room's own.
          PFPolygon boundary = inwards ? room.Boundary : plan.Rooms[indexConnectingRoom].Boundary;
          FurnitureType furnitureType = room.RoomFunction != "FuseBox" ? FurnitureType.Door : FurnitureType.FuseBoxDoor;
          room.Entrance = new PlacePoint.DoorPoint(doorLines[0].Centroid(), boundary, inwards, furnitureType);
          room.DoorDesigner.PreferredDoorOption().GetScoredPoints().Add(new ScoredPoint(room.Entrance.Point, 1.0));
          return;
        }
      }
      PlanRaster raster = plan.Raster;
      Matrix gridRaster = raster.GetPlanRaster(indexGrid);
      // Marks this room's cells with 1.0 in the room channel so each image patch shows which room
      // is being placed; both exits below reset it to 0.0, so the next room's raster carries only
      // its own mark.
      Raster.Fill2D(gridRaster, raster.gridSizes[indexGrid], PlanRaster.padding, room.Boundary, PlanRaster.channelIndexRoom, 1.0);
      // Each door line is brought to a raster-compatible length before its thickened cells are
      // collected; scored points are still projected onto the full line from doorLines.
      List<PFLine> rasterDoorLines = raster.EnsureDoorLineLength(doorLines, indexGrid);
      // Thickening by one grid cell gives each line an area, so the cells lying along it can be
      // collected.
      IEnumerable<PFPolygon> thickenedDoorLines = rasterDoorLines.Select(i => i.Thicken(raster.gridSizes[indexGrid]));
      List<Tuple<int, int>> doorCoordinates = Raster.GetCoordinatesInPolygon(raster.gridSizes[indexGrid], PlanRaster.padding, thickenedDoorLines).ToList();
      // Each cell adds one scored point to exactly one option, the one whose line is nearest, so
      // an option's point count grows with its line's length.
      for (int index = 0; index < doorCoordinates.Count; ++index)
        ScoreDoorCoordinate(raster, indexGrid, sliceRadius, doorCoordinates, index, rasterDoorLines, room, doorLines);
      // No raster cell fell inside the thickened door lines, so no option has scores and the room
      // is left without a door; its mark is cleared as below.
      if (!doorCoordinates.Any())
      {
        Raster.Fill2D(gridRaster, raster.gridSizes[indexGrid], PlanRaster.padding, room.Boundary, PlanRaster.channelIndexRoom, 0.0);
        return;
      }
      // A living room that borders the entrance room must open onto it; only those options that
      // hold scored points compete, and the one with the highest single score wins.
      if (room.RoomFunction == "Living" && room.DoorDesigner.DoorOptions.Any(i => i.IndexConnectingRoom == plan.EntranceRoomIndex && i.GetScoredPoints().Any()))
        room.DoorDesigner.PreferredDoorOptionIndex = room.DoorDesigner.DoorOptions.IndexOf(room.DoorDesigner.DoorOptions.Where(i => i.IndexConnectingRoom == plan.EntranceRoomIndex && i.GetScoredPoints().Any()).OrderBy(i => Common.MaxIfAny(i.GetScoredPoints(), j => j.GetScore())).Last());
      else
        room.DoorDesigner.PreferredDoorOptionIndex = room.DoorDesigner.DoorOptions.IndexOf(room.DoorDesigner.DoorOptions.OrderBy(i => Common.MaxIfAny(i.GetScoredPoints(), j => j.GetScore())).Last());
      // The preferred option's highest-scoring point becomes the door; on ties, the stable OrderBy
      // followed by Last keeps the last equal point in insertion order.
      PFPolygon boundaryForDoorGuiding = inwards ? room.Boundary : plan.Rooms[room.DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Boundary;
      ScoredPoint bestPoint = room.DoorDesigner.PreferredDoorOption().GetScoredPoints().OrderBy(i => i.GetScore()).Last();
      room.Entrance = new PlacePoint.DoorPoint(bestPoint.GetPoint(), boundaryForDoorGuiding, inwards, room.RoomFunction != "FuseBox" ? FurnitureType.Door : FurnitureType.FuseBoxDoor);
      Raster.Fill2D(gridRaster, raster.gridSizes[indexGrid], PlanRaster.padding, room.Boundary, PlanRaster.channelIndexRoom, 0.0);
    }
  }

    private static void ScoreDoorCoordinate(
      PlanRaster rasters,
      int indexRaster,
      int sliceRadius,
      List<Tuple<int, int>> doorRasterCoordinates,
      int i,
      List<PFLine> rasterDoorLines,
      Room room,
      List<PFLine> doorLines)
    {
      Tuple<int, int> doorRasterCoordinate = doorRasterCoordinates[i];
      // Pairs the grid cell with the door line nearest its world position; rasterDoorLines and the
      // full lines share indices, so the same index addresses the full line and its DoorOption.
      int index = rasterDoorLines.IndexOf(rasterDoorLines.OrderBy(j => j.Distance(Raster.FromGridCoordinates(doorRasterCoordinate.Item1, doorRasterCoordinate.Item2, PlanRaster.padding, rasters.gridSizes[indexRaster]))).First());
      double doorScore = PredictDoorScore(rasters, indexRaster, sliceRadius, room, doorRasterCoordinate, index);
      // The cell's world position is mapped onto the full line, so the door point lies on the wall
      // even when the cell centre does not.
      IntPoint doorPoint = doorLines[index].CPPoint(Raster.FromGridCoordinates(doorRasterCoordinate.Item1, doorRasterCoordinate.Item2, PlanRaster.padding, rasters.gridSizes[indexRaster]));
      // On a short line every cell collapses to the centroid, giving one position with several
      // scores; the highest of them is what selection later compares.
      if (doorLines[index].Length() <= 400.0)
        doorPoint = doorLines[index].Centroid();
      ScoredPoint scoredPoint = new ScoredPoint(doorPoint.ToPFPoint(), doorScore);
      room.DoorDesigner.DoorOptions[index].GetScoredPoints().Add(scoredPoint);
    }

    private static double PredictDoorScore(
      PlanRaster rasters,
      int indexRaster,
      int sliceRadius,
      Room room,
      Tuple<int, int> doorRasterCoordinate,
      int doorIndex)
    {
      // Takes a patch of radius 6 centred on the cell, over all channels of the grid-1 raster, as
      // the network's image input.
      Matrix image = rasters.GetPlanRaster(indexRaster).Get2DSliceFromCenter(doorRasterCoordinate.Item1, doorRasterCoordinate.Item2, sliceRadius, 0, PlanRaster.channels);
      // The meta input depends only on the pair of room functions, so all cells of one option
      // share it and only the image varies.
      double[] metaValues = rasters.GetLatentDoorInformationToTrainingMeta(room.RoomFunction, room.DoorDesigner.DoorOptions[doorIndex].ConnectingRoomFunction);
      Matrix meta = new Matrix(metaValues, new int[1]
      {
        metaValues.Length
      });
      Dictionary<string, Matrix> inputs = new Dictionary<string, Matrix>()
      {
        {
          "image",
          image
        },
        {
          "meta",
          meta
        }
      };
      // The first value of the first output is taken as the score; callers treat higher as better
      // by always choosing the maximum.
      return GetNeuralNetwork().PassForward(inputs).First().Value.Values[0];
    }

    private static void PlaceEntranceDoor(Plan plan, Room entranceRoom)
    {
      // Index 0 is set even though this room gets no options from ComputeDoorOptions.
      entranceRoom.DoorDesigner.PreferredDoorOptionIndex = 0;
      var entrance = plan.Entrance;
      entranceRoom.Entrance = new PlacePoint.DoorPoint(entrance.Point.DeepCopy(), true, entrance.Mirrored, FurnitureType.DoorEntrance);
    }

    public static void ComputeDoorOptions(Plan plan)
    {
      for (int index = 0; index < plan.Rooms.Length; ++index)
      {
        if (index != plan.EntranceRoomIndex)
        {
          Room room = plan.Rooms[index];
          // Replaces any previous options for the room; the entrance room keeps whatever it
          // already had.
          room.DoorDesigner.DoorOptions = MakeDoorOptions.CreateDoorLines(plan, room, index).ToList();
        }
      }
    }

    /// <summary>
    /// Places only roomIndex but still recomputes every room's options and the whole raster, and
    /// skips both bathroom passes; it returns true unconditionally.
    /// </summary>
    public static bool Compute(Plan plan, int roomIndex)
    {
      ComputeDoorOptions(plan);
      plan.Raster.FillRasterForDoorPlacing(plan, 1);
      PlaceDoor(plan, roomIndex, 1, 6);
      return true;
    }

    private static void PlaceBathroomDoorToPublicRoom(Plan plan)
    {
      // Stops when bedrooms do not outnumber bathrooms, or when a non-entrance bathroom with
      // options already prefers a public room. Example: with 3 Bed and 2 Bath rooms and no
      // bathroom opening onto a public room, the search below runs.
      if (plan.Rooms.Count(i => i.RoomFunction == "Bed") <= plan.Rooms.Count(i => i.RoomFunction == "Bath") || plan.Rooms.Where((i, index) => index != plan.EntranceRoomIndex && i.RoomFunction == "Bath" && i.DoorDesigner.DoorOptions.Any()).Any(i => Furnish.publicRoomFunctions.Contains(i.DoorDesigner.PreferredDoorOption().ConnectingRoomFunction)))
        return;
      double bestScore = double.MinValue;
      int bestRoomIndex = -1;
      int bestOptionIndex = -1;
      // Searches every bathroom's public-facing options for the single highest point score across
      // the whole plan.
      for (int roomIndex = 0; roomIndex < plan.Rooms.Length; ++roomIndex)
      {
        Room room = plan.Rooms[roomIndex];
        if (room.RoomFunction == "Bath")
        {
          for (int optionIndex = 0; optionIndex < room.DoorDesigner.DoorOptions.Count; ++optionIndex)
          {
            if (Furnish.publicRoomFunctions.Contains(room.DoorDesigner.DoorOptions[optionIndex].ConnectingRoomFunction))
            {
              // An option without scored points gives double.MinValue and is never chosen.
              double score = room.DoorDesigner.DoorOptions[optionIndex].GetScoredPoints().Select(i => i.GetScore()).DefaultIfEmpty(double.MinValue).Max();
              if (score > bestScore)
              {
                bestScore = score;
                bestRoomIndex = roomIndex;
                bestOptionIndex = optionIndex;
              }
            }
          }
        }
      }
      // Still -1 when no bathroom has a public-facing option holding at least one scored point.
      if (bestRoomIndex == -1)
        return;
      plan.Rooms[bestRoomIndex].DoorDesigner.PreferredDoorOptionIndex = bestOptionIndex;
      ScoredPoint bestPoint = plan.Rooms[bestRoomIndex].DoorDesigner.PreferredDoorOption().GetScoredPoints().OrderBy(i => i.GetScore()).Last();
      bool inwards = CustomSettingsPresenter.CustomSettings.InwardFacingDoor(plan.Rooms[bestRoomIndex].RoomFunction);
      PFPolygon boundaryForDoorGuiding = inwards ? plan.Rooms[bestRoomIndex].Boundary : plan.Rooms[plan.Rooms[bestRoomIndex].DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Boundary;
      // Only one bathroom is rerouted, however many bedrooms lack one.
      plan.Rooms[bestRoomIndex].Entrance = new PlacePoint.DoorPoint(bestPoint.GetPoint(), boundaryForDoorGuiding, inwards, FurnitureType.Door);
    }

    private static void ResolveSharedBathroomDoors(Plan plan)
    {
      // Groups bathrooms by the bedroom index their preferred door opens into; a bedroom key
      // appears only once a bathroom is added to it.
      DefaultDictionary<int, List<int>> bathroomsByBedroom = new DefaultDictionary<int, List<int>>();
      for (int index = 0; index < plan.Rooms.Length; ++index)
      {
        Room room = plan.Rooms[index];
        if (room.RoomFunction == "Bath" && room.DoorDesigner.DoorOptions.Count != 0 && room.DoorDesigner.PreferredDoorOption().ConnectingRoomFunction == "Bed")
          bathroomsByBedroom[room.DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Add(index);
      }
      foreach (KeyValuePair<int, List<int>> bedroomBathrooms in bathroomsByBedroom)
      {
        // Only reconsidered when two or more bathrooms share a bedroom and at least one of them
        // borders more than one distinct room. Example: bathrooms 3 and 5 both open into bedroom
        // 4, and 5 also borders hallway 2, so this group is reconsidered.
        if (bedroomBathrooms.Value.Count > 1 && bedroomBathrooms.Value.Max(i => CountConnectingRooms(plan.Rooms[i])) > 1)
        {
          double bestScore = double.MinValue;
          int bestBathroom = 0;
          int bestOptionIndex = 0;
          for (int bathroom = 0; bathroom < bedroomBathrooms.Value.Count; ++bathroom)
          {
            int bathroomIndex = bedroomBathrooms.Value[bathroom];
            int count = plan.Rooms[bathroomIndex].DoorDesigner.DoorOptions.Count;
            // A bathroom with only one option cannot be moved, so it is skipped.
            if (count > 1)
            {
              for (int optionIndex = 0; optionIndex < count; ++optionIndex)
              {
                double score = plan.Rooms[bathroomIndex].DoorDesigner.DoorOptions[optionIndex].GetScoredPoints().Select(i => i.GetScore()).DefaultIfEmpty(double.MinValue).Max();
                // Only options leading away from the shared bedroom and holding scored points are
                // eligible; the best-scoring one across all these bathrooms wins.
                if (score > bestScore && plan.Rooms[bathroomIndex].DoorDesigner.DoorOptions[optionIndex].IndexConnectingRoom != bedroomBathrooms.Key)
                {
                  bestScore = score;
                  bestBathroom = bathroom;
                  bestOptionIndex = optionIndex;
                }
              }
            }
          }
          // If no option qualified, the bathrooms keep their doors.
          if (bestScore == double.MinValue)
            continue;
          int bestRoomIndex = bedroomBathrooms.Value[bestBathroom];
          // Only the single winning bathroom per bedroom is moved; the others keep their door into
          // the bedroom.
          plan.Rooms[bestRoomIndex].DoorDesigner.PreferredDoorOptionIndex = bestOptionIndex;
          ScoredPoint bestPoint = plan.Rooms[bestRoomIndex].DoorDesigner.PreferredDoorOption().GetScoredPoints().OrderBy(i => i.GetScore()).Last();
          bool inwards = CustomSettingsPresenter.CustomSettings.InwardFacingDoor(plan.Rooms[bestRoomIndex].RoomFunction);
          PFPolygon boundaryForDoorGuiding = inwards ? plan.Rooms[bestRoomIndex].Boundary : plan.Rooms[plan.Rooms[bestRoomIndex].DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Boundary;
          plan.Rooms[bestRoomIndex].Entrance = new PlacePoint.DoorPoint(bestPoint.GetPoint(), boundaryForDoorGuiding, inwards, FurnitureType.Door);
        }
      }
    }

    private static int CountConnectingRooms(Room room)
    {
      // Counts distinct neighbours rather than options, because several options can lead into the
      // same room.
      return room.DoorDesigner.DoorOptions.Select(k => k.IndexConnectingRoom).Distinct().Count();
    }
}
