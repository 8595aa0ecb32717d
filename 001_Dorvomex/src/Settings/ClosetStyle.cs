namespace Dorvomex.Settings
{
    /// <summary>
    /// Values of CustomSettings.ClosetStyle. Lines, the default, draws closets as rails with
    /// hangers.
    /// </summary>
    public static class ClosetStyle
    {
        public const int Lines = 0;
    }
}
