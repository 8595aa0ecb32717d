using System;
using Newtonsoft.Json;
using Utils;

namespace Dorvomex.Settings
{
    /// <summary>
    /// This class saves and loads the custum settings object. These settings decide upon variables, looks, material, boundaries and furnishings et cetera.
    /// </summary>
    public static class CustomSettingsPresenter
    {
        /// <summary>
        /// Created lazily by the getter; Load may also replace it.
        /// </summary>
        private static CustomSettings customSettings;
        
        /// <summary>
        /// Provides the custum settings. This shouldn't instantiated twice.
        /// </summary>
        public static CustomSettings CustomSettings
        {
            get
            {
                // Lazy creation gives a default object on first use when nothing was loaded.
                if (customSettings == null)
                {
                    customSettings = new CustomSettings();
                }

                return customSettings;
            }
            set { customSettings = value; }
        }

        /// <summary>
        /// Loads CustomSettings-object into session.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public static void Load(string filePath)
        {
            // Replaces the shared instance; references already taken to the previous object keep
            // the old settings.
            customSettings = IO.DeserializedObjectFromFilePath<CustomSettings>(filePath, false);
        }
        
        /// <summary>
        /// Saves CustomSettings-object into filePath.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public static void Save(string filePath)
        {
            try
            {
                // Saves through the property, so saving before any access writes the defaults.
                IO.SaveSerialized(CustomSettings, filePath, false);
            }
            catch (Exception)
            {
                // Save errors reach the caller, so a file that was not written is not taken for
                // saved settings.
                throw;
            }
        }
    }
}
