using Geometry;
using Dorvomex.Library;

namespace App.Planning;

/// <summary>
/// One placement attempt for a library plan: rotation step, entrance index, mirroring and attempt
/// number, plus the geometry that results.
/// </summary>
internal class PlanCandidate
{
    internal readonly FloorplanGeometry sourceGeometry;

    private FloorplanGeometry geometry;

    private LibraryFloorplan floorplan;

    private int rotationStep;

    private int entranceIndex;

    private int attemptNumber;

    private bool isMirrored;

    /// <summary>
    /// Item1 scales x and Item2 scales y, matching FloorplanGeometry.Scale2.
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

    internal int GetRotationStep()
    {
        return rotationStep;
    }

    internal void SetRotationStep(int value)
    {
        rotationStep = value;
    }

    internal int GetEntranceIndex()
    {
        return entranceIndex;
    }

    internal void SetEntranceIndex(int value)
    {
        entranceIndex = value;
    }

    internal int GetAttemptNumber()
    {
        return attemptNumber;
    }

    internal void SetAttemptNumber(int value)
    {
        attemptNumber = value;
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

    internal PlanCandidate(FloorplanGeometry geometry, int rotationStep, int entranceIndex, bool isMirrored, int attemptNumber)
    {
        // Geometry, floorplan, scale factors and compactness are not set here and stay null or
        // false until their setters run.
        SetRotationStep(rotationStep);
        // The source geometry is kept as given, not copied, so changing it in place also changes
        // the caller's object.
        sourceGeometry = geometry;
        SetEntranceIndex(entranceIndex);
        SetIsMirrored(isMirrored);
        SetAttemptNumber(attemptNumber);
    }
}
