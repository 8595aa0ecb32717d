/*
 * Command-line job that loads a plan library and an outline from JSON files, searches the library
 * for plans that fit the outline's boundary, entrance and facades, and prints the search feedback.
 * For each found plan it prints the library index, fit score, area and room functions. It returns
 * 1 when arguments are missing, else 0.
 */
using System;
using System.IO;
using System.Linq;
using Dorvomex.Library;
using Dorvomex.PlanLibrary;
using Geometry;
using Geometry.Float;
using Newtonsoft.Json;
using Planning;
using Planning.Filters;

namespace Example
{
    /// <summary>
    /// fit &lt;library.json&gt; &lt;outline.json&gt;: finds the library plans that fit an outline (the
    /// Boundary, Entrance and Facades of a floor plan in the library's JSON form).
    /// </summary>
    public static class Fit
    {
        public static int Run(string[] args)
        {
            // args[0] is the job name that Program passes through, so the two paths are args[1]
            // and args[2].
            if (args.Length < 3)
            {
                Console.WriteLine("usage: fit <library.json> <outline.json>");
                return 1;
            }
            Dorvomex.Settings.HP.modelDirectory = Path.Combine(AppContext.BaseDirectory, "models") + Path.DirectorySeparatorChar;

            string libraryPath = Path.GetFullPath(args[1]);
            Planlibrary library = Loader.LoadPlanLibrary(Path.GetDirectoryName(libraryPath), Path.GetFileName(libraryPath));
            library.CreateIndexer();
            LibraryFloorplan outline = JsonConvert.DeserializeObject<LibraryFloorplan>(File.ReadAllText(args[2]));
            // The same boundary is also built as a Polygon2D of double coordinates and passed to
            // FindPlans beside the original.
            Polygon2D boundary = new Polygon2D(outline.Boundary.Points.Select(p => new Point2D(p.X, p.Y)));

            // A missing Facades list becomes an empty array, and no PFLines are passed.
            FindPlans findPlans = new FindPlans(outline.Boundary, new[] { outline.Entrance.Point }, new PFLine[0],
                outline.Facades ?? new PFPolyline[0], library, new PlanFilter(), boundary);
            Result result = findPlans.Compute();

            // Rotation is in radians, so multiplying by 180 / π prints degrees: π/2 prints 90.0.
            Console.WriteLine($"{result.Feedback}: {result.Plans.Count} plans of {library.Floorplans.Length} " +
                $"(outline turned by {findPlans.Input.Rotation * 180 / Math.PI:0.0} degrees to fit)");
            foreach (Dorvomex.Entities.Plan plan in result.Plans)
            {
                // Dividing the area by 1e6 and labelling it m2 reads coordinates as millimetres: a
                // 10000 x 8000 boundary prints 80.0 m2.
                Console.WriteLine($"library plan {plan.Meta.LibIndex}: fit {plan.Meta.FitScore:0.000}, " +
                    $"{plan.Boundary.Area() / 1e6:0.0} m2, rooms {string.Join(", ", plan.Rooms.Select(r => r.RoomFunction))}");
            }
            return 0;
        }
    }
}
