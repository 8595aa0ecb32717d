using Geometry;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorvomex
{
	/// <summary>
	/// Splits a floor plan into room walls, non-room walls and room polygons, all computed once in
	/// the constructor.
	/// </summary>
	public class SemanticInput
	{
		readonly List<PFPolyline> _internalWalls;

		IEnumerable<PFLine> _nonRoomWalls;

		public IEnumerable<PFLine> NonRoomWalls { get => _nonRoomWalls; set => _nonRoomWalls = value; }

		List<PFPolygon> _rooms;

		public List<PFPolygon> Rooms { get => _rooms; set => _rooms = value; }

		List<PFLine> _roomWalls;

		public List<PFLine> RoomWalls { get => _roomWalls; set => _roomWalls = value; }

		PFPolygon _boundary;
		public PFPolygon Boundary { get => _boundary; set => _boundary = value; }

		bool _cleanPolygons;
		public bool CleanPolygons { get => _cleanPolygons; set => _cleanPolygons = value; }

		public SemanticInput(PFPolygon boundary, List<PFPolyline> internalWalls)
		{
			//Simplify the boundary
			boundary.Simplify();
			// Simplify can leave repeated vertices, so duplicates are removed after it, before the
			// boundary is exploded into lines.
			boundary.RemoveDuplicatePoints();
			Boundary = boundary;

			_internalWalls = internalWalls;

			//Divide the walls into room walls and non-room walls
			var divideWalls = DivideWalls();
			var roomLines = divideWalls.Item1;
			// Room walls lying on the boundary are dropped from this list, but the unfiltered
			// roomLines still feed room building so rooms stay closed by the outline.
			RoomWalls = RemoveBoundaryOverlaps(roomLines).ToList();
			NonRoomWalls = divideWalls.Item2;

			//Convert to polygons
			var cleanAndRooms = WallsToRooms.Compute(roomLines);
			// False when any room has holes.
			CleanPolygons = cleanAndRooms.Item1;
			Rooms = cleanAndRooms.Item2;
		}

		/// <summary>
		/// Lazy: a line is skipped when the third item of its axis-aligned overlap with the
		/// boundary is true.
		/// </summary>
		IEnumerable<PFLine> RemoveBoundaryOverlaps(IEnumerable<PFLine> lines)
		{
			foreach (var line in lines)
			{
				if (line.AxisAlignedOverlap(Boundary).Item3)
					continue;

				yield return line;
			}
		}

		IEnumerable<PFLine> InternalWallLines()
		{
			//Lines which are exploded polylines
			return _internalWalls.SelectMany(x => x.ExplodeToLines())
				.SelectMany(x => x.ClipWithPolygon(Boundary)) //see if they lie within the boundary.
				.Where(x => !x.LiesFullyOnAxisAlignedPolygon(Boundary)) //see if a boundary itself lies within the boundary. We don't want to use, this, since it can lead to weird double outlines.
				.Where(x => x.Length() > 0);
		}

		/// <summary>
		/// Divide the walls into 2. Roomwalls enclose rooms. Non-roomwalls do not enclose rooms.
		/// </summary>
		/// <returns></returns>
		public Tuple<IEnumerable<PFLine>, IEnumerable<PFLine>> DivideWalls()
		{
			//Creae all lines
			List<PFLine> allLines = new List<PFLine>();
			// Interior walls are clipped to the boundary and lose zero-length pieces before
			// joining the outline lines.
			allLines.AddRange(InternalWallLines());

			//Add the boundary
			var boundaryLines = Boundary.ExplodeToLines();
			allLines.AddRange(boundaryLines);

			//Clean up the lines
			var cleanedLines = allLines.AxisAlignedLineUnion().ToList().SplitLinesWithEachOther().ToList().RemoveDuplicates();
			var fracturedLines = cleanedLines.ToList();

			//Divide the walls
			return fracturedLines.SplitByCellBounding();
		}
	}

	public static class WallsToRooms
	{
		public static Tuple<bool, List<PFPolygon>> Compute(IEnumerable<PFLine> walls)
		{

			// Only room walls arrive here, so shapes come only from walls that enclose cells.
			var internalPolygons = walls.LinesToInternalPolygons();

			//Sort by area. This is important as it helps rooms overlap internal walls, which are not clean.
			//We also sort by center.

			//Note; because of exploted cad-lines, we also may have lines stacked on top of each other

			var rooms = internalPolygons.OrderBy(x => x.Area()).ThenBy(x => x.Centroid().X * 0.0001 + x.Centroid().Y * 0.00001).ToList();

			//Check if it was clean.
			var wasClean = !rooms.ContainsDonuts();

			return Tuple.Create(wasClean, rooms);
		}
	}
}
