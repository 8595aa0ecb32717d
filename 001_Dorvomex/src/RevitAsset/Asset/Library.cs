/*
 * Library holds assets in an observable collection and raises PropertyChanged through
 * OnPropertyChanged. RemoveAsset drops an asset from the collection and then deletes its file and
 * a companion fitting-geometry file from the configured Revit library folder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Utils;
using Dorvomex.Settings;

namespace Dorvomex.RevitAsset.Asset
{
    public class Library : INotifyPropertyChanged
    {
        /// <summary>
        /// A collection of assets
        /// </summary>
        public ObservableCollection<Asset> Assets { get; set; } = new();
        
        public Library(ObservableCollection<Asset> assets)
        {
            Assets = assets;
        }

        public Library()
        {
            
        }
        
        public event PropertyChangedEventHandler? PropertyChanged;
                
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate if a subscriber detaches in between.
            var handler = PropertyChanged;
 
            if (handler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <summary>
        /// An out-of-range index throws from the indexer before anything changes; after a
        /// successful RemoveAt, a failure while deleting files leaves the asset already gone from
        /// the collection.
        /// </summary>
        public void RemoveAsset(int assetIndexToRemove)
        {
            var asset = Assets[assetIndexToRemove];
            Assets.RemoveAt(assetIndexToRemove);
            DeleteAssetAndFittingGeomRevit(asset);
        }

        private static void DeleteAssetAndFittingGeomRevit(Asset asset)
        {
            // A null relativeFilePath concatenates as empty, giving just the folder plus
            // separator.
            var assetFilePath = CustomSettingsPresenter.CustomSettings.FolderPathRevitLibrary + IO.directorySeparator + asset.relativeFilePath;
            IO.RemoveFileIfExists(assetFilePath);

            // For "chair_01.json" the parts are "chair" and "01.json", giving
            // "chair_fitting_geometry_01.json"; names with no underscore or with more than one
            // skip the companion deletion.
            var fileNameParts = Path.GetFileName(assetFilePath).Split('_', StringSplitOptions.None);
            if (fileNameParts.Length != 2) return;

            var fittingGeometryFileName = fileNameParts[0] + "_fitting_geometry_" + fileNameParts[1];
            // The companion file is looked up directly in the library folder, not in any subfolder
            // that relativeFilePath contains.
            IO.RemoveFileIfExists(CustomSettingsPresenter.CustomSettings.FolderPathRevitLibrary + IO.directorySeparator + fittingGeometryFileName);
        }

        public void AddAsset(Asset asset)
        {
            Assets.Add(asset);
        }
    }
}
