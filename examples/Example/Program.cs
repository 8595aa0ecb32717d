using System;

namespace Example
{
    /// <summary>
    /// Runs one job of the libraries, chosen by the first argument.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "furnish":
                    return Furnish.Run(args);
                case "fit": return Fit.Run(args);
                default:
                    Console.WriteLine("usage: furnish <floorplan.json> [--predict]");
                    return 1;
            }
        }
    }
}
