/*
 * Loads the plan library from a file in the plugin directory, optionally adding floor plans from a
 * custom library file named in the user settings. LoadPlanLibrary reads the plugin file, passes
 * its text through Encryption.Decrypt and deserializes the result from JSON. When external plans
 * are requested, it appends the plans read from the custom path. Reading those also replaces the
 * global external furniture definitions and marks each added plan as external. CustomMeta holds
 * name, country, city, year and project values.
 */
using System.IO;
using Newtonsoft.Json;
using Utils;
using Dorvomex.Library;

namespace Dorvomex.PlanLibrary
{
  public static class Create
  {
    static string PluginFilePointer(string pluginDirectory)
    {
      return pluginDirectory + Path.DirectorySeparatorChar + "doNotRemove.txt";
    }
    public static Planlibrary LoadPlanLibrary(string pluginDirectory, bool loadExternal)
    {
      var plansJson = IO.ReadFile(PluginFilePointer(pluginDirectory));
      // Decrypt and deserialize run before any external plans are added, so custom plans always
      // follow the built-in ones in the array.
      var lib = DecryptToLibrary(plansJson);
      if (loadExternal)
        AddCustomPlans(lib);
      return lib;
    }

    public static void AddCustomPlans(Planlibrary library)
    {
      var customLibrary = ReadExternalFloorplans();
      // A null result means the file is missing or could not be deserialized, and the library is
      // then left unchanged.
      if (customLibrary != null)
        library.Floorplans =
          Common.ConcatenateArrays(library.Floorplans, customLibrary);
    }

    public static Planlibrary DecryptToLibrary(string encryptedLibrary)
    {
      return JsonConvert.DeserializeObject<Planlibrary>(Encryption.Decrypt(encryptedLibrary));
    }

    static Library.LibraryFloorplan[] ReadExternalFloorplans()
    {
      var path = Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.FilePathCustomLibrary;
      if (File.Exists(path))
      {
        var fileContent = File.ReadAllText(path);
        var library = IO.SafeDeserialize<Planlibrary>(fileContent, true, out var serializeSuccess);
        if (serializeSuccess)
        {
          // This global assignment happens only on successful deserialization, and it is made
          // before the plans are appended by the caller.
          Drawing.ExternalFurnitureLibrary.Definitions = library.CustomBlocks;
          SetToExternal(library.Floorplans);
          return library.Floorplans;
        }
      }
      return null;
    }
    static void SetToExternal(Library.LibraryFloorplan[] plans)
    {
      for (int i = 0; i < plans.Length; i++)
        plans[i].Meta.External = true;
    }
  }

  public class CustomMeta
  {
    private string _name;
    private Meta.Country _country;
    private string _city;
    private int _year;
    private string _project;

    public string Name { get => _name; set => _name = value; }
    public Meta.Country Country { get => _country; set => _country = value; }
    public string City { get => _city; set => _city = value; }
    public int Year { get => _year; set => _year = value; }
    public string Project { get => _project; set => _project = value; }


    public CustomMeta(string name, Meta.Country country, string city, int year, string project)
    {
      Name = name;
      Country = country;
      City = city;
      Year = year;
      Project = project;
    }
  }
}
