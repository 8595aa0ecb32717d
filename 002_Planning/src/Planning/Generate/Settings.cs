namespace Planning.Generate
{
    /// <summary>
    /// Static settings for the planning library.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// In model units; with gridSize 500, dim 40 covers 20000 units per side.
        /// </summary>
        public const int maxDimension = 19000;
        public const int dim = 40;
        public const int gridSize = 500;
        /// <summary>
        /// Not const, so it can be changed at run time.
        /// </summary>
        public static int maxTries = 8;
        /// <summary>
        /// Address the generation requests are posted to.
        /// </summary>
        public static string GeneratorAddress = "https://generator.example/deploystage/myresource/";
    }
}
