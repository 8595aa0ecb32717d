using ClipperLib;
using Geometry;

namespace Dorvomex.DoorPlacing;

/// <summary>
/// A stretch of wall a room shares with a neighbouring room, along which its door may be placed,
/// with the points the door placer scored on it.
/// </summary>
public class DoorLine
{
    private readonly List<ScoredPoint> _scoredPoints = new List<ScoredPoint>();

    public PFLine Line { get; set; }
    public string ConnectingRoomFunction { get; set; }
    public int IndexConnectingRoom { get; set; }

    public DoorLine(PFLine line, string connectingRoomFunction, int indexConnectingRoom)
    {
        Line = line;
        ConnectingRoomFunction = connectingRoomFunction;
        IndexConnectingRoom = indexConnectingRoom;
    }

    /// <summary>
    /// The list itself is returned, so the door placer adds its scores to it.
    /// </summary>
    public List<ScoredPoint> GetScoredPoints()
    {
        return _scoredPoints;
    }

    /// <summary>
    /// Only the line moves: the scored points share their PFPoint with the room's door, which the
    /// room transforms itself.
    /// </summary>
    public void Rotate(IntPoint anchor, double angle)
    {
        Line.Rotate(anchor, angle);
    }

    public void Translate(IntPoint vector)
    {
        Line.Translate(vector);
    }
}

/// <summary>
/// A candidate door position with the network's score for it.
/// </summary>
public class ScoredPoint
{
    private readonly PFPoint _point;
    private readonly double _score;

    public ScoredPoint(PFPoint point, double score)
    {
        _point = point;
        _score = score;
    }

    public PFPoint GetPoint()
    {
        return _point;
    }

    public double GetScore()
    {
        return _score;
    }
}
