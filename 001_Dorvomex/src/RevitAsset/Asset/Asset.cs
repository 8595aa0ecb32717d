/*
 * Asset bundles an element's placement record (source path, element ids, elevation, location,
 * Revit version, creation time, rooms) with two geometry objects, FitGeometry and Drawing, and
 * forwards each spatial operation to both so they stay aligned. Translate, Rotate and Transform
 * change that geometry in place, and DeepCopy is the way to get an independent copy before moving
 * it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Geometry.Float;
using Newtonsoft.Json;
using Point2D = Geometry.Float.Point2D;
using Utils;

namespace Dorvomex.RevitAsset.Asset
{
    public class Asset
    {
        public List<long> ElementIds { get; set; }
        public string SourceFilePath {  get; set; }
        public double Elevation { get; set; }
        public double LocationX { get; set; }
        public double LocationY { get; set; }
        public int RevitVersion { get; set; }
        public FitGeometry FitGeometry { get; set; }
        public AssetDrawing Drawing { get; set; }
        public string? relativeFilePath { get; set; } = null;
        public DateTime DateTimeCreated { get; set; }
        public List<RevitRoom> RevitRooms { get; set; }
        
        
        public Asset(string filePath, List<long> elementIds, double elevation, double revitX, double revitY, int revitVersion, FitGeometry fitGeometry, AssetDrawing drawing, string? relativeFilePath, DateTime dateTimeCreated, List<RevitRoom> revitRooms)
        {
            SourceFilePath = filePath;
            ElementIds = elementIds;
            Elevation = elevation;
            LocationX = revitX;
            LocationY = revitY;
            RevitVersion = revitVersion;
            FitGeometry = fitGeometry;
            Drawing = drawing;
            this.relativeFilePath = relativeFilePath;
            DateTimeCreated = dateTimeCreated;
            RevitRooms = revitRooms;
        }

        /// <summary>
        /// FitGeometry and Drawing stay null after this constructor, so Translate, Rotate,
        /// Transform or DeepCopy throw NullReferenceException until both are set.
        /// </summary>
        public Asset()
        {
            
        }
        
        internal void Translate(Point2D vector)
        {
            FitGeometry.Translate(vector);
            Drawing.Translate(vector);
        }

        public Asset DeepCopy()
        {
            // Only FitGeometry and Drawing are deep-copied; the copy holds the same ElementIds and
            // RevitRooms list instances, so changing those lists on either asset affects both.
            return new Asset(SourceFilePath, ElementIds, Elevation, LocationX, LocationY, RevitVersion, FitGeometry.DeepCopy(), Drawing.DeepCopy(), relativeFilePath, DateTimeCreated, RevitRooms);
        }
        
        internal void Rotate(Point2D anchor, double angle)
        {
            FitGeometry.Rotate(anchor, angle);
            Drawing.Rotate(anchor, angle);
        }

        /// <summary>
        /// Both children apply the optional mirror, then the rotation, then the translation, in
        /// that order.
        /// </summary>
        public void Transform(Transform transform)
        {
            FitGeometry.Transform(transform);
            Drawing.Transform(transform);
        }
    }
}
