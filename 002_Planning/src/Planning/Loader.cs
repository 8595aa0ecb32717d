/*
 * Reads plan library JSON text from disk and deserializes it with Newtonsoft.Json into a
 * Planlibrary. LoadPlanLibrary joins the directory and file name with the platform separator,
 * while LoadUnfurnishedPlans reads one fixed absolute path and returns only its Floorplans.
 */
using Newtonsoft.Json;
using Utils;
using Dorvomex.PlanLibrary;

namespace Planning;

public static class Loader
{
    public static Planlibrary LoadPlanLibrary(string pluginDirectory, string fileName)
    {
        return JsonConvert.DeserializeObject<Planlibrary>(IO.ReadFile(pluginDirectory + Path.DirectorySeparatorChar + fileName));
    }

    public static Dorvomex.Library.LibraryFloorplan[] LoadUnfurnishedPlans()
    {
        return JsonConvert.DeserializeObject<Planlibrary>(IO.ReadFile(@"C:/Users/designer/My Drive/PlanData/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/library_test_minimal_better_parsing.json")).Floorplans;
    }
}
