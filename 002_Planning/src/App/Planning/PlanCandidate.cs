/*
 * Records one placement choice for a library floorplan together with its geometry. The constructor
 * sets the source geometry, floorplan index, corner index, mirroring and rotation step. The
 * working geometry, floorplan, scale factors and compactness flag keep their defaults (null or
 * false) until their setters are called. Every field except sourceGeometry can be changed later
 * through its setter.
 */
using Geometry;
using Dorvomex.Library;

namespace App.Planning;

/// <summary>
/// One placement attempt for a library plan: floorplan index, corner index, mirroring and rotation
/// step, plus the geometry that results.
/// </summary>
internal class PlanCandidate
{
    /// <summary>
    /// Readonly and assigned only in the constructor, which stores the passed reference without
    /// copying it, so later changes to that object show here too.
    /// </summary>
    internal readonly FloorplanGeometry sourceGeometry;

    /// <summary>
    /// Separate from sourceGeometry, so a transformed version can be held while the original stays
    /// reachable; null until SetGeometry.
    /// </summary>
    private FloorplanGeometry geometry;

    private LibraryFloorplan floorplan;

    private int floorplanIndex;

    private int cornerIndex;

    private int rotationStep;

    private bool isMirrored;

    /// <summary>
    /// Item1 scales x and Item2 scales y, matching FloorplanGeometry.Scale.
    /// </summary>
    private Tuple<double, double> scaleFactors;

    private bool isCompact;

    internal FloorplanGeometry GetGeometry()
    {
        return geometry;
    }

    internal void SetGeometry(FloorplanGeometry value)
    {
        geometry = value;
    }

    internal LibraryFloorplan GetFloorplan()
    {
        return floorplan;
    }

    internal void SetFloorplan(LibraryFloorplan value)
    {
        floorplan = value;
    }

    internal int GetFloorplanIndex()
    {
        return floorplanIndex;
    }

    internal void SetFloorplanIndex(int value)
    {
        floorplanIndex = value;
    }

    internal int GetCornerIndex()
    {
        return cornerIndex;
    }

    internal void SetCornerIndex(int value)
    {
        cornerIndex = value;
    }

    internal int GetRotationStep()
    {
        return rotationStep;
    }

    internal void SetRotationStep(int value)
    {
        rotationStep = value;
    }

    internal bool GetIsMirrored()
    {
        return isMirrored;
    }

    internal void SetIsMirrored(bool value)
    {
        isMirrored = value;
    }

    internal Tuple<double, double> GetScaleFactors()
    {
        return scaleFactors;
    }

    internal void SetScaleFactors(Tuple<double, double> value)
    {
        scaleFactors = value;
    }

    internal bool GetIsCompact()
    {
        return isCompact;
    }

    internal void SetIsCompact(bool value)
    {
        isCompact = value;
    }

    internal PlanCandidate(FloorplanGeometry geometry, int floorplanIndex, int cornerIndex, bool isMirrored, int rotationStep)
    {
        SetFloorplanIndex(floorplanIndex);
        sourceGeometry = geometry;
        SetCornerIndex(cornerIndex);
        SetIsMirrored(isMirrored);
        SetRotationStep(rotationStep);
    }
}
