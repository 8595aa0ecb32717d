/*
 * Rasterises a floor plan into square multi-channel grids at four cell sizes and cuts small
 * patches from them as training samples for room-function and door-placement models. Each plan
 * gets one cached Matrix per grid size, built on first request with wall, facade and entrance
 * channels. Room and door sampling temporarily paint a room into the shared cached raster, slice
 * around a cell, then paint the room out again. A plan must be set through the constructor or one
 * of the public methods that take a Plan before any raster is requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Geometry;
using Utils;
using Utils.Data;
using Dorvomex.DoorPlacing;
using Dorvomex.Entities;
using Dorvomex.Utils;
using static Geometry.Geo;
using static Geometry.Raster;
using static Utils.Common;

namespace Dorvomex.Furnishing
{
    public class PlanRaster
    {
        /// <summary>
        /// One cached raster per entry of gridSizes, same index; a null slot means that grid size
        /// has not been built yet for the current plan.
        /// </summary>
        public Matrix[] PlanRasters { get; set; }

        /// <summary>
        /// Cell edge lengths in plan units, finest first; every gridSizeIndex parameter indexes
        /// this array.
        /// </summary>
        public readonly int[] gridSizes = { 200, 400, 800, 1600 };

        /// <summary>
        /// Empty cells added on each side of the plan, so every raster is twice this wider than the
        /// plan's bounding box.
        /// </summary>
        public const int padding = 32;

        private readonly HashSet<string> roomFunctionClassification =
            new () {"Circulation", "Living", "Bed", "Bath", "WC", "Storage"};

        /// <summary>
        /// Half-width of the room patch, giving 16 by 16 cells.
        /// </summary>
        const int roomSliceRadius = 8;

        const int channelIndexInteriorWall = 0;
        const int channelIndexBackWall = 1;
        const int channelIndexFacade = 2;
        public const int channelIndexPlanEntrance = 3;
        public const int channelIndexNonRoomWall = 4;
        public const int channelIndexRoom = 5;
        public const int channelIndexEmpty = 6;
        public const int channelIndexCirculation = 7;
        public const int channelIndexLiving = 8;
        public const int channels = 9;
        /// <summary>
        /// Room patches keep only channels 0 to 5, interior wall through room.
        /// </summary>
        public const int channelsRoomClassification = 6;

        Plan plan;

        public PlanRaster()
        {
        }

        public PlanRaster(Plan plan)
        {
            CheckIfPlanIsNew(plan);
        }

        public void CreatePlanRasters(Plan plan)
        {
            CheckIfPlanIsNew(plan);

            for (int i = 0; i < gridSizes.Length; i++)
                GetPlanRaster(i);
        }

        /// <summary>
        /// Builds the raster for this index on first call and returns the cached one afterwards, so
        /// callers share and mutate the same Matrix.
        /// </summary>
        public Matrix GetPlanRaster(int gridSizeIndex)
        {
            if (plan == null)
                throw new InvalidOperationException("A plan must be assigned before creating a plan raster.");

            if (PlanRasters[gridSizeIndex] == null)
                CreatePlanRaster(gridSizeIndex);

            return PlanRasters[gridSizeIndex];
        }

        /// <summary>
        /// Plans are compared by reference: passing the same plan again keeps the cached rasters,
        /// while any other plan drops all of them.
        /// </summary>
        void CheckIfPlanIsNew(Plan plan)
        {
            if (plan == null)
                throw new ArgumentNullException(nameof(plan));

            if (this.plan == plan && PlanRasters != null)
                return;

            this.plan = plan;
            PlanRasters = new Matrix[gridSizes.Length];
        }

        void CreatePlanRaster(int gridSizeIndex)
        {
            int gridSize = gridSizes[gridSizeIndex];
            // Square side = largest bounding-box extent / cell size + 64; for example a 12000-unit
            // plan at 400 gives 30 + 64 = 94 cells.
            int sizeOfPlanRaster = (int)plan.Boundary.MakeBoundingBox().MaxSize() / gridSize + padding * 2;
            PlanRasters[gridSizeIndex] = new Matrix(new[] { sizeOfPlanRaster, sizeOfPlanRaster, channels });

            CreateChannelsOfPlanRaster(plan, gridSizeIndex);
        }

        void CreateChannelsOfPlanRaster(Plan plan, int gridSizeIndex)
        {
            int gridSize = gridSizes[gridSizeIndex];

            var interiorPolygons = plan.InteriorWall.Select(i => i.ThickenAndExtend(gridSize));
            Fill2D(PlanRasters[gridSizeIndex], gridSize, padding, interiorPolygons, channelIndexInteriorWall);

            var nonRoomWallPolygons = plan.NonRoomWall.Select(i => i.ThickenAndExtend(gridSize));
            Fill2D(PlanRasters[gridSizeIndex], gridSize, padding, nonRoomWallPolygons, channelIndexNonRoomWall);

            // Back walls and facades are split into single segments before thickening, while
            // interior and non-room walls are thickened as whole items.
            var backWallPolygons = plan.BackWall.SelectMany(i => i.ExplodeToLines()).Select(i => i.ThickenAndExtend(gridSize));
            Fill2D(PlanRasters[gridSizeIndex], gridSize, padding, backWallPolygons, channelIndexBackWall);

            var facadePolygons = plan.Facades.SelectMany(i => i.ExplodeToLines()).Select(i => i.ThickenAndExtend(gridSize));
            Fill2D(PlanRasters[gridSizeIndex], gridSize, padding, facadePolygons, channelIndexFacade);

            // The entrance is marked as one cell-sized square centred on the entrance point.
            var entrancePolygon = Geo.RectangleFromCenter(plan.Entrance.Point.ToIntPoint(), gridSize / 2);
            Fill2D(PlanRasters[gridSizeIndex], gridSize, padding, entrancePolygon, channelIndexPlanEntrance);
        }

        /// <summary>
        /// Being an iterator, this method does not check or assign the plan until the sequence is
        /// first enumerated. Rooms whose function is outside the six classified ones are skipped,
        /// but their index still counts toward the meta values.
        /// </summary>
        public IEnumerable<DataPoint> CreateTrainingDataPlan(Plan plan)
        {
            CheckIfPlanIsNew(plan);

            for (int i = 0; i < plan.Rooms.Length; i++)
            {
                Room room = plan.Rooms[i];
                if (!roomFunctionClassification.Contains(room.RoomFunction))
                    continue;

                yield return CreateTrainingDataPlan(plan, room, i);
            }
        }

        DataPoint CreateTrainingDataPlan(Plan plan, Room room, int roomIndex)
        {
            List<byte> roomRasterBytes = new ();

            // Concatenates one room patch per grid size, finest first, matching the first
            // dimension of the shape below.
            for (int i = 0; i < gridSizes.Length; i++)
            {
                byte[] bytes = ToBoolBytes(CreateRoomRaster(room.Boundary, i).Values);
                roomRasterBytes.AddRange(bytes);
            }

            DataElement roomRaster = new
                (roomRasterBytes.ToArray(),
                 new[] { gridSizes.Length, channelsRoomClassification, roomSliceRadius * 2, roomSliceRadius * 2 });

            // Meta values are scaled to bytes; for 5 rooms and index 2 the values 0.3125 and 0.5
            // become 79 and 127.
            DataElement trainingMeta = new (CreateMetaRoom(plan.Rooms.Length, roomIndex).Select(i => (byte)(i * 255)).ToArray());

            // The label is one-hot over all known room functions, then passed to Cap with the
            // classified count.
            var bytesRoomLabel = room.RoomFunction.OneHotToByte(RoomFunctions.Known).ToList();
            bytesRoomLabel.Cap(roomFunctionClassification.Count);
            DataElement roomFunctionOneHot = new (bytesRoomLabel.ToArray());

            return new DataPoint(roomRaster, trainingMeta, roomFunctionOneHot);
        }

        /// <summary>
        /// Room count is normalised by 16; with a single room the index term is 0.
        /// </summary>
        public double[] CreateMetaRoom(int roomCount, int roomIndex)
        {
            return new double[]
            {
                roomCount / 16.0,
                roomCount > 1 ? (double)roomIndex / (roomCount - 1) : 0
            };
        }

        /// <summary>
        /// Only the room channel is painted, read and then repainted with 0, so the room must be
        /// painted out after slicing and not before, or the patch would lack it.
        /// </summary>
        public Matrix CreateRoomRaster(PFPolygon roomPolygon, int gridSizeIndex)
        {
            int gridSize = gridSizes[gridSizeIndex];
            Matrix planRaster = GetPlanRaster(gridSizeIndex);
            Fill2D(planRaster, gridSize, padding, roomPolygon, channelIndexRoom);

            // The patch centre is the first raster cell inside a cell-sized square around the
            // room's bounding-box centre, which need not lie inside the room itself.
            var roomCenter = roomPolygon.MakeBoundingBox().Centroid();
            PFPolygon gridAtRoomCenter = Geo.RectangleFromCenter(roomCenter, gridSize / 2);
            var centerPoints = GetCoordinatesInPolygon(gridSize, padding, gridAtRoomCenter).ToList();
            Tuple<int, int> center = Tuple.Create(centerPoints[0].Item1, centerPoints[0].Item2);

            Matrix roomRasters =
                planRaster.Get2DSliceFromCenter(center.Item1, center.Item2, roomSliceRadius, 0, channelsRoomClassification);

            Fill2D(planRaster, gridSize, padding, roomPolygon, channelIndexRoom, 0);

            return roomRasters;
        }

        public static byte[] ToBoolBytes(double[] values)
        {
            byte[] bytes = new byte[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                bytes[i] = values[i].ToRoundedByte();
            }

            return bytes;
        }

        /// <summary>
        /// Uses the 400-unit grid. Yields one sample for every raster cell covered by a thickened
        /// door option, for each room except the plan's entrance room and rooms without an
        /// entrance.
        /// </summary>
        public IEnumerable<byte[]> CreateTrainingDataDoorsPatch(Plan plan)
        {
            var gridSizeIndex = 1;

            FillRasterForDoorPlacing(plan, gridSizeIndex);

            int gridSize = gridSizes[gridSizeIndex];
            int doorSliceRadius = 6;
            var dataStore = GetPlanRaster(gridSizeIndex);

            for (int i = 0; i < plan.Rooms.Length; i++)
            {
                if (i == plan.EntranceRoomIndex)
                    continue;

                Room room = plan.Rooms[i];
                if (room.Entrance == null)
                    continue;

                Fill2D(dataStore, gridSize, padding, room.Boundary, channelIndexRoom);

                List<PFLine> doorLines = room.DoorDesigner.DoorOptions.Select(i => i.Line).ToList();
                // A room without door options is painted out again at once so it does not stay in
                // the shared raster.
                if (!doorLines.Any())
                {
                    Fill2D(dataStore, gridSize, padding, room.Boundary, channelIndexRoom, 0);
                    continue;
                }

                List<PFPolygon> polygons = EnsureDoorLineLength(doorLines, gridSizeIndex)
                                               .Select(i => i.Thicken(gridSizes[gridSizeIndex])).ToList();

                PFPolygon entrancePoly = Geo.RectangleFromCenter(plan.Rooms[i].Entrance.Point.ToIntPoint(), gridSize / 2);
                // The room's entrance is reduced to a single cell; a door cell is labelled
                // positive only when it equals this cell.
                var entrancePolyPoint = GetCoordinatesInPolygon(gridSize, padding, entrancePoly).First();

                for (int j = 0; j < polygons.Count; j++)
                {
                    var polygonPoints = GetCoordinatesInPolygon(gridSize, padding, polygons[j]);

                    foreach (var point in polygonPoints)
                    {
                        yield return CreateTrainingDataDoor(gridSizeIndex, point, doorSliceRadius, room, j, entrancePolyPoint);
                    }
                }

                // Paints the room out only after all its samples have been produced, so each
                // room's samples show just that room in the room channel.
                Fill2D(dataStore, gridSize, padding, room.Boundary, channelIndexRoom, 0);
            }
        }

        /// <summary>
        /// The patch keeps all nine channels at 12 by 12 cells, and the meta encodes the room's
        /// function and the function reached through this door option.
        /// </summary>
        byte[] CreateTrainingDataDoor(int gridSizeIndex, Tuple<int, int> point, int sliceRadius, Room room, int doorIndex, Tuple<int, int> entrancePoint)
        {
            DataElement slice = new
            (GetPlanRaster(gridSizeIndex).Get2DSliceFromCenter(point.Item1, point.Item2, sliceRadius, 0, channels).ToByteArray(),
             new[] { channels, sliceRadius * 2, sliceRadius * 2 });

            DataElement meta = new
            (
                GetLatentDoorInformationToTrainingMeta(room.RoomFunction,
                                                       room.DoorDesigner.DoorOptions[doorIndex]
                                                           .ConnectingRoomFunction).ToByteArray());

            DataElement label = new
                (point.Item1 == entrancePoint.Item1 && point.Item2 == entrancePoint.Item2 ? (byte)1 : (byte)0);

            return new DataPoint(slice, meta, label).ToArray();
        }

        internal double[] GetLatentDoorInformationToTrainingMeta(string from, string to)
        {
            string[] known = RoomFunctions.Known;

            // The result is two one-hot blocks over the known functions, source first, so its
            // length is twice the number of known functions.
            List<double> ret = from.OneHot(known).ToList();
            ret.AddRange(to.OneHot(known));

            return ret.ToArray();
        }

        /// <summary>
        /// With makeData set, rooms without an entrance are skipped, matching the filter used when
        /// producing door samples.
        /// </summary>
        public List<PFLine> AllDoorLinesExtended(Plan plan, int gridSizeIndex, bool makeData)
        {
            List<PFLine> ret = new ();

            for (int i = 0; i < plan.Rooms.Length; i++)
            {
                if (i == plan.EntranceRoomIndex)
                    continue;

                Room room = plan.Rooms[i];

                if (makeData && room.Entrance == null)
                    continue;

                List<PFLine> doorLines = room.DoorDesigner.DoorOptions.Select(i => i.Line).ToList();
                if (!doorLines.Any())
                    continue;

                List<PFLine> doorLinesExtended = EnsureDoorLineLength(doorLines, gridSizeIndex);
                ret.AddRange(doorLinesExtended);
            }

            return ret;
        }

        /// <summary>
        /// Lines are deep-copied so the room's own door options are not changed. A line shorter
        /// than one cell is extended by half the shortfall at each end: a 250-unit line on the 400
        /// grid gets 75 at both ends and becomes 400, while an odd shortfall of 151 truncates to 75
        /// each and gives 399.
        /// </summary>
        public List<PFLine> EnsureDoorLineLength(List<PFLine> doorLines, int gridSizeIndex)
        {
            List<PFLine> ret = new ();

            for (int i = 0; i < doorLines.Count(); i++)
            {
                PFLine line = doorLines[i].DeepCopy();
                if (line.Length() < gridSizes[gridSizeIndex])
                {
                    double diff = gridSizes[gridSizeIndex] - line.Length();
                    line.Extend(((long)diff / 2), ((long)diff / 2));
                }

                ret.Add(line);
            }

            return ret;
        }

        /// <summary>
        /// Adds circulation and living room areas and the extended door lines to the cached raster
        /// at this grid size, on top of the wall channels filled when the raster was built.
        /// </summary>
        public void FillRasterForDoorPlacing(Plan plan, int gridSizeIndex)
        {
            CheckIfPlanIsNew(plan);

            Matrix planRaster = GetPlanRaster(gridSizeIndex);
            Fill2D(planRaster,
                   gridSizes[gridSizeIndex],
                   padding,
                   plan.Rooms.Where(i => i.RoomFunction == "Circulation").Select(i => i.Boundary), channelIndexCirculation);

            Fill2D(planRaster,
                   gridSizes[gridSizeIndex],
                   padding,
                   plan.Rooms.Where(i => i.RoomFunction == "Living").Select(i => i.Boundary), channelIndexLiving);

            // Door areas go into the channel named empty, using lines widened to a full cell and
            // thickened by one cell.
            var doorPolygons = AllDoorLinesExtended(plan, gridSizeIndex, true)
                .Select(i => i.Thicken(gridSizes[gridSizeIndex]));

            Fill2D(planRaster, gridSizes[gridSizeIndex], padding, doorPolygons, channelIndexEmpty);
        }
    }
}
