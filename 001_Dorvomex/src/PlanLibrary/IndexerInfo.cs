/*
 * Derives the index keys of one plan: snapped area, snapped bounding-box width and height, counts
 * of rooms whose function is exactly "Bed" or "Bath", country as a byte, an External flag, and
 * eight facade patterns. The patterns come from running FacadeOrientation on each of four
 * orthogonal rotations, with and without mirroring. The second constructor takes the same inputs
 * separately and leaves External false.
 */
using System;
using System.Linq;
using Geometry;
using Utils;
using Dorvomex.Library;

namespace Dorvomex.PlanLibrary
{
    public class IndexerInfo
    {
        private uint _area;
        private uint _xDim;
        private uint _yDim;
        private byte _beds;
        private byte _baths;
        private byte _country;
        private ushort[] _facadePatterns;
        private bool _external;

        public uint Area
        {
            get { return _area; }
            set { _area = value; }
        }

        public uint XDim
        {
            get { return _xDim; }
            set { _xDim = value; }
        }

        public uint YDim
        {
            get { return _yDim; }
            set { _yDim = value; }
        }

        public byte Beds
        {
            get { return _beds; }
            set { _beds = value; }
        }

        public byte Baths
        {
            get { return _baths; }
            set { _baths = value; }
        }

        public byte Country
        {
            get { return _country; }
            set { _country = value; }
        }

        public ushort[] FacadePatterns
        {
            get { return _facadePatterns; }
            set { _facadePatterns = value; }
        }

        public bool External
        {
            get { return _external; }
            set { _external = value; }
        }

        public IndexerInfo(LibraryFloorplan plan)
        {
            UpdateAreaAndDims(plan.Boundary);

            // The casts to byte keep only the low 8 bits of each count.
            Beds = (byte)plan.Rooms.Count(r => r.RoomFunction == "Bed");
            Baths = (byte)plan.Rooms.Count(r => r.RoomFunction == "Bath");

            Country = (byte)plan.Meta.Country;

            FacadePatterns = GetFacadePatterns(plan.Boundary, plan.Facades);
            External = plan.Meta.External;
        }

        public IndexerInfo(PFPolygon boundary, int beds, int baths, Meta.Country country, PFPolyline[] facades)
        {
            UpdateAreaAndDims(boundary);

            Beds = (byte)beds;
            Baths = (byte)baths;

            Country = (byte)country;

            FacadePatterns = GetFacadePatterns(boundary, facades);
        }

        private void UpdateAreaAndDims(PFPolygon p)
        {
            UpdateArea(p);
            UpdateDims(p);
        }

        /// <summary>
        /// The area is rounded to a whole number before snapping with Indexer.snappingDistanceArea.
        /// </summary>
        private void UpdateArea(PFPolygon p)
        {
            Area = Common.NearestValue((long)Math.Round(p.Area()), Indexer.snappingDistanceArea);
        }

        private void UpdateDims(PFPolygon p)
        {
            PFBoundingBox boundingBox = p.MakeBoundingBox();
            // Width and height of the bounding box are snapped separately, so a plan turned by 90
            // degrees swaps its XDim and YDim keys.
            XDim = Common.NearestValue(boundingBox.DiffX(), Indexer.snappingDistanceDim);
            YDim = Common.NearestValue(boundingBox.DiffY(), Indexer.snappingDistanceDim);
        }

        /// <summary>
        /// Returns eight patterns at index rotation * 2 + mirror. For example, patterns[5] is
        /// rotation 2 applied to the mirrored geometry.
        /// </summary>
        private static ushort[] GetFacadePatterns(PFPolygon boundary, PFPoly[] facades)
        {
            var patterns = new ushort[8];
            for (int i = 0; i < 4; i++)
            {
                for (int axisSwitch = 0; axisSwitch < 2; axisSwitch++)
                {
                    // Fresh copies are taken for every variant, so that one rotation or mirror is
                    // never stacked on top of the previous one.
                    var deepCopyBoundary = boundary.DeepCopy();
                    PFPoly[] deepCopyFacades = facades.Select(f => f.DeepCopyPFPoly()).ToArray();
                    bool mirror = axisSwitch == 1;
                    if (mirror)
                    {
                        // The boundary and every facade get the same mirror-then-rotate transform
                        // around the origin, which keeps the facades in place on the boundary.
                        deepCopyBoundary.MirrorYZ();
                    }

                    deepCopyBoundary.Rotate(Geo.origin, Geo.OrthogonalIntRotationToRotation(i));

                    for (int j = 0; j < deepCopyFacades.Length; j++)
                    {
                        if (mirror)
                        {
                            deepCopyFacades[j].MirrorYZ();
                        }
                        deepCopyFacades[j].Rotate(Geo.origin, Geo.OrthogonalIntRotationToRotation(i));
                    }
                    patterns[i * 2 + axisSwitch] = new FacadeOrientation(deepCopyBoundary, deepCopyFacades).FacadePattern;
                }

            }

            return patterns;
        }
    }
}
