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
  /// The model is loaded on first use and then cached for the life of the process.
  /// </summary>
  private static NeuralNetwork neuralNetwork;

  private static NeuralNetwork GetNeuralNetwork()
  {
    string fileName = "door_predictor.json";
    if (neuralNetwork == null)
      neuralNetwork = IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + fileName, true);
    return neuralNetwork;
  }

  public static void Compute(Plan plan)
  {
    ComputeDoorOptions(plan);
    // The raster must be filled after door options exist and before any scoring, since PlaceDoor
    // reads it.
    plan.Raster.FillRasterForDoorPlacing(plan, 1);
    PlaceDoors(plan);
    // Runs after every room has a door, so it can see which bathrooms chose the same bedroom.
    ResolveSharedBathroomDoors(plan);
    // Runs last, so it can overturn a choice made by the shared-bathroom pass.
    PlaceBathroomDoorToPublicRoom(plan);
  }

  private static void PlaceDoors(Plan plan)
  {
    int num1 = 1;
    int indexLayer = 6;
    for (int index = 0; index < plan.Rooms.Length; ++index)
      PlaceDoor(plan, index, num1, indexLayer);
  }

  private static void PlaceDoor(Plan plan, int roomIndex, int indexGrid, int indexLayer)
  {
    if (roomIndex == plan.EntranceRoomIndex)
    {
      PlaceEntranceDoor(plan, plan.Rooms[roomIndex]);
    }
    else
    {
      Room room = plan.Rooms[roomIndex];
      List<PFLine> list = Enumerable.ToList<PFLine>(Enumerable.Select<DoorLine, PFLine>((IEnumerable<DoorLine>) room.DoorDesigner.DoorOptions, (Func<DoorLine, PFLine>) (i => i.Line)));
      if (!Enumerable.Any<PFLine>((IEnumerable<PFLine>) list))
        return;
      bool flag = CustomSettingsPresenter.CustomSettings.InwardFacingDoor(room.RoomFunction);
      // With only one option, the choice is forced; a short opening skips the network and sits at
      // its centroid with score 1.0.
      if (list.Count == 1)
      {
        room.DoorDesigner.PreferredDoorOptionIndex = 0;
        if (((PFMultiPoint) list[0]).Length() <= 400.0)
        {
          int indexConnectingRoom = room.DoorDesigner.DoorOptions[0].IndexConnectingRoom;
          // Inward-facing doors swing inside this room, so its own boundary is passed; otherwise
          // the connecting room's boundary is passed.
          PFPolygon boundary = flag ? room.Boundary : plan.Rooms[indexConnectingRoom].Boundary;
          FurnitureType furnitureType = room.RoomFunction != "FuseBox" ? FurnitureType.Door : FurnitureType.FuseBoxDoor;
          room.Entrance = new PlacePoint.DoorPoint(((PFMultiPoint) list[0]).Centroid(), boundary, flag, furnitureType);
          room.DoorDesigner.PreferredDoorOption().GetScoredPoints().Add(new ScoredPoint(room.Entrance.Point, 1.0));
          return;
        }
      }
      PlanRaster raster = plan.Raster;
      Matrix matrix = raster.GetPlanRaster(indexGrid);
      // Marks this room with value 1 on the raster slice the network reads, so each scored patch
      // shows which room the door belongs to.
      Raster.Fill2D(matrix, raster.gridSizes[indexGrid], 32 /*0x20*/, room.Boundary, 5, 1.0);
      // Each door line is brought to a raster-compatible length before its thickened cells are
      // collected; scored points are still projected onto the full line from list.
      List<PFLine> list1 = raster.EnsureDoorLineLength(list, indexGrid);
      IEnumerable<PFPolygon> source = Enumerable.Select<PFLine, PFPolygon>((IEnumerable<PFLine>) list1, (Func<PFLine, PFPolygon>) (i => i.Thicken(raster.gridSizes[indexGrid])));
      List<Tuple<int, int>> doorCoordinates = Enumerable.ToList<Tuple<int, int>>(Raster.GetCoordinatesInPolygon(raster.gridSizes[indexGrid], 32 /*0x20*/, source));
      for (int index = 0; index < doorCoordinates.Count; ++index)
        ScoreDoorCoordinate(raster, indexGrid, indexLayer, doorCoordinates, index, list1, room, list);
      // No raster cell fell inside the thickened door lines, so no option has scores and the room
      // is left without a door; its mark is cleared as below.
      if (!Enumerable.Any<Tuple<int, int>>((IEnumerable<Tuple<int, int>>) doorCoordinates))
      {
        Raster.Fill2D(matrix, raster.gridSizes[indexGrid], 32 /*0x20*/, room.Boundary, 5, 0.0);
        return;
      }
      // A living room that borders the entrance room must open onto it; only those options that
      // hold scored points compete, and the one with the highest single score wins.
      if (room.RoomFunction == "Living" && Enumerable.Any<DoorLine>((IEnumerable<DoorLine>) room.DoorDesigner.DoorOptions, (Func<DoorLine, bool>) (i => i.IndexConnectingRoom == plan.EntranceRoomIndex && i.GetScoredPoints().Any())))
        room.DoorDesigner.PreferredDoorOptionIndex = Enumerable.ToList<DoorLine>((IEnumerable<DoorLine>) room.DoorDesigner.DoorOptions).IndexOf(Enumerable.Last<DoorLine>((IEnumerable<DoorLine>) Enumerable.OrderBy<DoorLine, double>(Enumerable.Where<DoorLine>((IEnumerable<DoorLine>) room.DoorDesigner.DoorOptions, (Func<DoorLine, bool>) (i => i.IndexConnectingRoom == plan.EntranceRoomIndex && i.GetScoredPoints().Any())), (Func<DoorLine, double>) (i => Common.MaxIfAny<ScoredPoint>(i.GetScoredPoints(), (Func<ScoredPoint, double>) (j => j.GetScore()))))));
      else
        room.DoorDesigner.PreferredDoorOptionIndex = Enumerable.ToList<DoorLine>((IEnumerable<DoorLine>) room.DoorDesigner.DoorOptions).IndexOf(Enumerable.Last<DoorLine>((IEnumerable<DoorLine>) Enumerable.OrderBy<DoorLine, double>((IEnumerable<DoorLine>) room.DoorDesigner.DoorOptions, (Func<DoorLine, double>) (i => Common.MaxIfAny<ScoredPoint>(i.GetScoredPoints(), (Func<ScoredPoint, double>) (j => j.GetScore()))))));
      PFPolygon pfPolygon = flag ? room.Boundary : plan.Rooms[room.DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Boundary;
      // Within the chosen option the highest-scoring point becomes the door position.
      ScoredPoint tuple = Enumerable.Last<ScoredPoint>(Enumerable.OrderBy<ScoredPoint, double>(room.DoorDesigner.PreferredDoorOption().GetScoredPoints(), (Func<ScoredPoint, double>) (i => i.GetScore())));
      room.Entrance = new PlacePoint.DoorPoint(tuple.GetPoint(), pfPolygon, flag, room.RoomFunction != "FuseBox" ? FurnitureType.Door : FurnitureType.FuseBoxDoor);
      // Clears the room's mark on the raster with value 0 so the next room is scored without this
      // room highlighted; it must stay after all cells are scored.
      Raster.Fill2D(matrix, raster.gridSizes[indexGrid], 32 /*0x20*/, room.Boundary, 5, 0.0);
    }
  }

    private static void ScoreDoorCoordinate(
      PlanRaster rasters,
      int indexRaster,
      int indexLayer,
      List<Tuple<int, int>> doorRasterCoordinates,
      int i,
      List<PFLine> doorLines,
      Room room,
      List<PFLine> doorLinesFull)
    {
      Tuple<int, int> doorRasterCoordinate = doorRasterCoordinates[i];
      // Pairs the grid cell with the door line nearest its world position; list1 and the full
      // lines share indices, so the same index addresses the full line and its DoorOption.
      int index = doorLines.IndexOf(Enumerable.First<PFLine>((IEnumerable<PFLine>) Enumerable.OrderBy<PFLine, double>((IEnumerable<PFLine>) doorLines, (Func<PFLine, double>) (j => ((PFMultiPoint) j).Distance(Raster.FromGridCoordinates((long) doorRasterCoordinate.Item1, (long) doorRasterCoordinate.Item2, 32 /*0x20*/, rasters.gridSizes[indexRaster]))))));
      double doorScore = DoorPlacer.PredictDoorScore(rasters, indexRaster, indexLayer, room, doorRasterCoordinate, index);
      IntPoint ipoint = ((PFMultiPoint) doorLinesFull[index]).CPPoint(Raster.FromGridCoordinates((long) doorRasterCoordinate.Item1, (long) doorRasterCoordinate.Item2, 32 /*0x20*/, rasters.gridSizes[indexRaster]));
      // Short openings of 400 or less get one fixed position at the centroid; the network score
      // still applies but every cell maps to the same point.
      if (((PFMultiPoint) doorLinesFull[index]).Length() <= 400.0)
        ipoint = ((PFMultiPoint) doorLinesFull[index]).Centroid();
      ScoredPoint tuple = new ScoredPoint(ipoint.ToPFPoint(), doorScore);
      room.DoorDesigner.DoorOptions[index].GetScoredPoints().Add(tuple);
    }

    private static double PredictDoorScore(
      PlanRaster rasters,
      int indexRaster,
      int indexLayer,
      Room room,
      Tuple<int, int> doorRasterCoordinate,
      int doorIndex)
    {
      // Takes a 9-wide patch centred on the cell from layer 6 of the grid-1 raster as the
      // network's image input.
      Matrix im = rasters.GetPlanRaster(indexRaster).Get2DSliceFromCenter(doorRasterCoordinate.Item1, doorRasterCoordinate.Item2, indexLayer, 0, 9);
      // The meta input encodes the pair of room functions, this room and the room beyond the door
      // option.
      double[] primitiveRaster = rasters.GetLatentDoorInformationToTrainingMeta(room.RoomFunction, room.DoorDesigner.DoorOptions[doorIndex].ConnectingRoomFunction);
      Matrix matrix = new Matrix(primitiveRaster, new int[1]
      {
        primitiveRaster.Length
      });
      Dictionary<string, Matrix> dictionary = new Dictionary<string, Matrix>()
      {
        {
          "image",
          im
        },
        {
          "meta",
          matrix
        }
      };
      // The network output is read as a single scalar, the first value of its first output.
      return Enumerable.First<KeyValuePair<int, Matrix>>((IEnumerable<KeyValuePair<int, Matrix>>) DoorPlacer.GetNeuralNetwork().PassForward(dictionary)).Value.Values[0];
    }

    private static void PlaceEntranceDoor(Plan plan, Room entranceRoom)
    {
      entranceRoom.DoorDesigner.PreferredDoorOptionIndex = 0;
      var entrance = plan.Entrance;
      // The entrance door takes its point and mirroring from the plan's entrance, not from
      // scoring.
      entranceRoom.Entrance = new PlacePoint.DoorPoint(entrance.Point.DeepCopy(), true, entrance.Mirrored, FurnitureType.DoorEntrance);
    }

    public static void ComputeDoorOptions(Plan plan)
    {
      for (int index = 0; index < plan.Rooms.Length; ++index)
      {
        if (index != plan.EntranceRoomIndex)
        {
          Room room = plan.Rooms[index];
          room.DoorDesigner.DoorOptions = Enumerable.ToList<DoorLine>(MakeDoorOptions.CreateDoorLines(plan, room, index));
        }
      }
    }

    /// <summary>
    /// Places the door for one room only but still rebuilds door options and the raster for the
    /// whole plan.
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
      // Acts only when bedrooms outnumber bathrooms and no bathroom already opens to a public
      // room; otherwise it returns without change.
      if (Enumerable.Count<Room>((IEnumerable<Room>) plan.Rooms, (Func<Room, bool>) (i => i.RoomFunction == "Bed")) <= Enumerable.Count<Room>((IEnumerable<Room>) plan.Rooms, (Func<Room, bool>) (i => i.RoomFunction == "Bath")) || Enumerable.Any<Room>(Enumerable.Where<Room>((IEnumerable<Room>) plan.Rooms, (Func<Room, int, bool>) ((i, index) => index != plan.EntranceRoomIndex && i.RoomFunction == "Bath" && Enumerable.Any<DoorLine>((IEnumerable<DoorLine>) i.DoorDesigner.DoorOptions))), (Func<Room, bool>) (i => Furnish.publicRoomFunctions.Contains(i.DoorDesigner.PreferredDoorOption().ConnectingRoomFunction))))
        return;
      double num1 = double.MinValue;
      int num2 = -1;
      int num3 = -1;
      for (int index1 = 0; index1 < plan.Rooms.Length; ++index1)
      {
        Room room = plan.Rooms[index1];
        if (room.RoomFunction == "Bath")
        {
          for (int index2 = 0; index2 < room.DoorDesigner.DoorOptions.Count; ++index2)
          {
            if (Furnish.publicRoomFunctions.Contains(room.DoorDesigner.DoorOptions[index2].ConnectingRoomFunction))
            {
              // An option without scored points gives double.MinValue and is never chosen.
              double num4 = Enumerable.Max<double>(Enumerable.DefaultIfEmpty<double>(Enumerable.Select<ScoredPoint, double>((IEnumerable<ScoredPoint>) room.DoorDesigner.DoorOptions[index2].GetScoredPoints(), (Func<ScoredPoint, double>) (i => i.GetScore())), double.MinValue));
              if (num4 > num1)
              {
                num1 = num4;
                num2 = index1;
                num3 = index2;
              }
            }
          }
        }
      }
      // No bathroom touches a public room, so nothing is moved.
      if (num2 == -1)
        return;
      plan.Rooms[num2].DoorDesigner.PreferredDoorOptionIndex = num3;
      ScoredPoint tuple = Enumerable.Last<ScoredPoint>(Enumerable.OrderBy<ScoredPoint, double>((IEnumerable<ScoredPoint>) plan.Rooms[num2].DoorDesigner.PreferredDoorOption().GetScoredPoints(), (Func<ScoredPoint, double>) (i => i.GetScore())));
      bool flag = CustomSettingsPresenter.CustomSettings.InwardFacingDoor(plan.Rooms[num2].RoomFunction);
      PFPolygon pfPolygon = flag ? plan.Rooms[num2].Boundary : plan.Rooms[plan.Rooms[num2].DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Boundary;
      plan.Rooms[num2].Entrance = new PlacePoint.DoorPoint(tuple.GetPoint(), pfPolygon, flag, FurnitureType.Door);
    }

    private static void ResolveSharedBathroomDoors(Plan plan)
    {
      DefaultDictionary<int, List<int>> defaultDictionary = new DefaultDictionary<int, List<int>>();
      for (int index = 0; index < plan.Rooms.Length; ++index)
      {
        Room room = plan.Rooms[index];
        if (room.RoomFunction == "Bath" && room.DoorDesigner.DoorOptions.Count != 0 && room.DoorDesigner.PreferredDoorOption().ConnectingRoomFunction == "Bed")
          defaultDictionary[room.DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Add(index);
      }
      foreach (KeyValuePair<int, List<int>> keyValuePair in defaultDictionary)
      {
        // Acts only if two or more bathrooms open into the same bedroom and at least one of them
        // could also reach some other room.
        if (keyValuePair.Value.Count > 1 && Enumerable.Max<int>((IEnumerable<int>) keyValuePair.Value, (Func<int, int>) (i => DoorPlacer.CountConnectingRooms(plan.Rooms[i]))) > 1)
        {
          double num1 = double.MinValue;
          int index1 = 0;
          int num2 = 0;
          for (int index2 = 0; index2 < keyValuePair.Value.Count; ++index2)
          {
            int index3 = keyValuePair.Value[index2];
            int count = plan.Rooms[index3].DoorDesigner.DoorOptions.Count;
            // A bathroom with a single option cannot be moved and is skipped.
            if (count > 1)
            {
              for (int index4 = 0; index4 < count; ++index4)
              {
                double num3 = Enumerable.Max<double>(Enumerable.DefaultIfEmpty<double>(Enumerable.Select<ScoredPoint, double>((IEnumerable<ScoredPoint>) plan.Rooms[index3].DoorDesigner.DoorOptions[index4].GetScoredPoints(), (Func<ScoredPoint, double>) (i => i.GetScore())), double.MinValue));
                // Only options leading away from the shared bedroom and holding scored points are
                // eligible; the best-scoring one across all these bathrooms wins.
                if (num3 > num1 && plan.Rooms[index3].DoorDesigner.DoorOptions[index4].IndexConnectingRoom != keyValuePair.Key)
                {
                  num1 = num3;
                  index1 = index2;
                  num2 = index4;
                }
              }
            }
          }
          // If no option qualified, the bathrooms keep their doors.
          if (num1 == double.MinValue)
            continue;
          int index5 = keyValuePair.Value[index1];
          plan.Rooms[index5].DoorDesigner.PreferredDoorOptionIndex = num2;
          ScoredPoint tuple = Enumerable.Last<ScoredPoint>(Enumerable.OrderBy<ScoredPoint, double>((IEnumerable<ScoredPoint>) plan.Rooms[index5].DoorDesigner.PreferredDoorOption().GetScoredPoints(), (Func<ScoredPoint, double>) (i => i.GetScore())));
          bool flag = CustomSettingsPresenter.CustomSettings.InwardFacingDoor(plan.Rooms[index5].RoomFunction);
          PFPolygon pfPolygon = flag ? plan.Rooms[index5].Boundary : plan.Rooms[plan.Rooms[index5].DoorDesigner.PreferredDoorOption().IndexConnectingRoom].Boundary;
          plan.Rooms[index5].Entrance = new PlacePoint.DoorPoint(tuple.GetPoint(), pfPolygon, flag, FurnitureType.Door);
        }
      }
    }

    private static int CountConnectingRooms(Room room)
    {
      // Counts distinct neighbouring rooms, so several options into the same room count once.
      return Enumerable.Count<int>(Enumerable.Distinct<int>(Enumerable.Select<DoorLine, int>((IEnumerable<DoorLine>) room.DoorDesigner.DoorOptions, (Func<DoorLine, int>) (k => k.IndexConnectingRoom))));
    }
}
