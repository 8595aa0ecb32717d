/*
 * Holds a library floor plan and its rooms, and turns the plan's own living rooms into room shapes
 * for the caller. A plan is made of an entrance, boundary, facades, rooms, internal walls, virtual
 * entrances, doors and metadata. Rotate, Translate, MirrorYz and Scale change every one of these
 * in place through that part's own transform, passing the same anchor and parameters to each. Room
 * does the same for its boundary and furniture sets. DeepCopy rebuilds the geometry but shares the
 * metadata object. AllRooms splits each living room along wall and entrance lines into one living
 * area and circulation pieces.
 */
using ClipperLib;
using Geometry;
using Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Dorvomex.Entities;
using Dorvomex.Furnishing.Entities;
using Dorvomex.PlanLibrary;
using Dorvomex.PlanLibrary.Meta;


namespace Dorvomex.Library
{
  public class LibraryFloorplan : PlanBase
  {
    private Room[] _rooms;
    private PFPolyline[] _internalWalls;
    private PFPolyline[] _virtualEntrances;
    private FurniturePoint[] _doors;
    private Dorvomex.PlanLibrary.Meta.Meta _meta;

    public Room[] Rooms { get => _rooms; set => _rooms = value; }
    public PFPolyline[] InternalWalls { get => _internalWalls; set => _internalWalls = value; }
    public PFPolyline[] VirtualEntrances { get => _virtualEntrances; set => _virtualEntrances = value; }
    public FurniturePoint[] Doors { get => _doors; set => _doors = value; }
    public Dorvomex.PlanLibrary.Meta.Meta Meta { get => _meta; set => _meta = value; }


    /// <summary>
    /// Stores each argument as given, arrays included, so later transforms change the caller's
    /// objects; every array must be non-null before any transform or AllRooms, since those
    /// enumerate them without checks.
    /// </summary>
    public LibraryFloorplan(FurniturePoint entrance, PFPolygon boundary, PFPolyline[] facades, Room[] rooms,
      PFPolyline[] internalWalls, PFPolyline[] virtualEntrances, FurniturePoint[] doors, Dorvomex.PlanLibrary.Meta.Meta meta)
    {
      Entrance = entrance;
      Boundary = boundary;
      Facades = facades;
      Rooms = rooms;
      InternalWalls = internalWalls;
      VirtualEntrances = virtualEntrances;
      Doors = doors;
      Meta = meta;
    }

    public void Rotate(IntPoint rotationAnchor, int rotation)
    {
      // The integer rotation is turned once into an angle, and every part then turns by that same
      // angle about the same anchor, so parts keep their positions relative to each other.
      var angle = Geo.OrthogonalIntRotationToRotation(rotation);
      Entrance.Rotate(rotationAnchor, angle);
      Boundary.Rotate(rotationAnchor, angle);
      foreach (var f in Facades)
        f.Rotate(rotationAnchor, angle);
      foreach (var room in Rooms)
        room.Rotate(rotationAnchor, angle);
      foreach (var i in InternalWalls)
        i.Rotate(rotationAnchor, angle);
      foreach (var i in VirtualEntrances)
        i.Rotate(rotationAnchor, angle);
      foreach (var d in Doors)
        d.Rotate(rotationAnchor, angle);
    }

    public void Translate(IntPoint vector)
    {
      // The entrance and doors move through their Point, while in Rotate and MirrorYz the whole
      // entrance or door object is transformed.
      Entrance.Point.Translate(vector);
      Boundary.Translate(vector);
      foreach (var f in Facades)
        f.Translate(vector);
      foreach (var room in Rooms)
        room.Translate(vector);
      foreach (var i in InternalWalls)
        i.Translate(vector);
      foreach (var i in VirtualEntrances)
        i.Translate(vector);
      foreach (var d in Doors)
        d.Point.Translate(vector);
    }

    public void MirrorYz()
    {
      Entrance.MirrorYZ();
      Boundary.MirrorYZ();
      foreach (var f in Facades)
        f.MirrorYZ();
      foreach (var i in VirtualEntrances)
      {
        // Only the virtual entrances are reversed after mirroring; the other polylines keep the
        // point order the mirror leaves them with.
        i.MirrorYZ();
        i.Reverse();
      }
      foreach (var room in Rooms)
        room.MirrorYZ();
      foreach (var i in InternalWalls)
        i.MirrorYZ();
      foreach (var d in Doors)
        d.MirrorYZ();
    }

    public void Scale(IntPoint anchor, Tuple<double, double> scaler, long snappingDistance = 1)
    {
      Entrance.Point.Scale(anchor, scaler, snappingDistance);
      // The polylines get the two scale components as separate arguments, while points and rooms
      // take the whole tuple; a snapping distance of 1 is the default.
      Boundary.Scale(anchor, scaler.Item1, scaler.Item2, snappingDistance);
      foreach (var f in Facades)
        f.Scale(anchor, scaler.Item1, scaler.Item2, snappingDistance);
      foreach (var room in Rooms)
        room.Scale(anchor, scaler, snappingDistance);
      foreach (var i in InternalWalls)
        i.Scale(anchor, scaler.Item1, scaler.Item2, snappingDistance);
      foreach (var i in VirtualEntrances)
        i.Scale(anchor, scaler.Item1, scaler.Item2, snappingDistance);
      foreach (var d in Doors)
        d.Point.Scale(anchor, scaler, snappingDistance);
    }

    public LibraryFloorplan DeepCopy()
    {
      // Geometry and rooms are copied one by one, but the same Meta instance is passed on, so
      // setting a flag such as External on the copy also changes the source plan.
      return new LibraryFloorplan(Entrance.DeepCopy(),
        Boundary.DeepCopy(), Facades.Select(f => f.DeepCopy()).ToArray(),
        Rooms.Select(r => r.DeepCopy()).ToArray(),
        InternalWalls.Select(i => i.DeepCopy()).ToArray(),
        VirtualEntrances.Select(i => i.DeepCopy()).ToArray(),
        Doors.Select(f => f.DeepCopy()).ToArray(), Meta);
    }

    public List<RoomBase> AllRooms()
    {
      // Only rooms whose function is exactly "Living" are split; the filter is lazy and is
      // evaluated again each time it is enumerated below.
      var rooms = Rooms.Where(r => r.RoomFunction == "Living");
      var lines = VirtualEntrances.SelectMany(i => i.ExplodeToLines()).ToList();
      // Internal-wall segments are kept only if their centroid lies fully inside some living room,
      // while every virtual-entrance segment is used.
      lines.AddRange(InternalWalls.SelectMany(i => i.ExplodeToLines()).Where(i => rooms.Any(r => r.Boundary.FullyContains(i.Centroid()))));
      // Pieces are sorted by area, smallest first, so the last piece is the largest; for example,
      // pieces of area 4, 10 and 30 make 30 the living area and 4 and 10 circulation. Last throws
      // if a split gives no pieces.
      var livingRoomPieces = rooms.Select(r => r.Boundary.Split(lines).OrderBy(x => x.Area()));
      var livingPolys = livingRoomPieces.Select(x => x.Last());
      var circulation = livingRoomPieces.SelectMany(x => x.TakeAllButLast());
      var all = new List<RoomBase>();
      // Non-living rooms are passed through unchanged, with their furniture, ahead of the new
      // living and circulation pieces.
      all.AddRange(Rooms.Where(r => r.RoomFunction != "Living"));
      all.AddRange(livingPolys.Select(i => new RoomBase(i, "Living")));
      all.AddRange(circulation.Select(i => new RoomBase(i, "Circulation")));
      return all;
    }
  }
  public class Room : RoomBase
  {
    private List<FurnitureSet> _furniture;

    public List<FurnitureSet> Furniture { get => _furniture; set => _furniture = value; }


    public Room(string roomFunction, PFPolygon boundary, List<FurnitureSet> furniture)
    {
      RoomFunction = roomFunction;
      Boundary = boundary;
      Furniture = furniture;
    }

    /// <summary>
    /// A reflection turns a counter-clockwise boundary clockwise, so MakeCCW restores
    /// counter-clockwise winding after the mirror.
    /// </summary>
    internal void MirrorYZ()
    {
      Boundary.MirrorYZ();
      Boundary.MakeCCW();
      Furniture.ForEach(f => f.MirrorYZ());
    }

    internal void Rotate(IntPoint anchor, double rotation)
    {
      Boundary.Rotate(anchor, rotation);
      Furniture.ForEach(f => f.Rotate(anchor, rotation));
    }

    internal void Translate(IntPoint vector)
    {
      Boundary.Translate(vector);
      Furniture.ForEach(f => f.Translate(vector));
    }

    internal void Scale(IntPoint anchor, Tuple<double, double> scaler, long snappingDistance = 1)
    {
      Boundary.Scale(anchor, scaler.Item1, scaler.Item2, snappingDistance);
      Furniture.ForEach(f => f.Scale(anchor, scaler, snappingDistance));
    }

    public Room DeepCopy()
    {
      // The function string is shared, and the boundary and each furniture set are deep-copied
      // into a new list.
      return new Room(RoomFunction, Boundary.DeepCopy(), Furniture.Select(f => f.DeepCopy()).ToList());
    }
  }
}
