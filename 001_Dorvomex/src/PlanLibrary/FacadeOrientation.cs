/*
 * Measures how much of a plan's bounding box is covered by facades, side by side. The constructor
 * takes the bounding box of the polygon and sorts every facade segment into four direction lists
 * of covered intervals. It then subtracts those intervals from the box extents to get the
 * uncovered ones, and packs per-quarter coverage into a 16-bit pattern. The three steps share the
 * bounding box and OpenDomains and must run in that order, because the later two read what the
 * first produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Geometry;
using Utils;
using Dorvomex.Library;

namespace Dorvomex.PlanLibrary
{
    public class FacadeOrientation
    {
        /// <summary>
        /// Four lists of covered intervals: entries 0 and 2 hold X intervals and entries 1 and 3
        /// hold Y intervals, each merged into a union once construction is done.
        /// </summary>
        private List<Domain>[] _openDomains;

        public List<Domain>[] OpenDomains
        {
            get { return _openDomains; }
            set { _openDomains = value; }
        }

        private List<Domain>[] _closedDomains;

        public List<Domain>[] ClosedDomains
        {
            get { return _closedDomains; }
            set { _closedDomains = value; }
        }

        private readonly PFBoundingBox _boundingBox;

        private PFBoundingBox OuterBoundingBox
        {
            get { return _boundingBox; }
        }


        private ushort _facadePattern;

        public ushort FacadePattern
        {
            get { return _facadePattern; }
            set { _facadePattern = value; }
        }

        public FacadeOrientation(PFPolygon polygon, IEnumerable<PFPoly> facades)
        {
            _boundingBox = polygon.MakeBoundingBox();
            OpenDomains = GetOpenDomains(facades, polygon);
            ClosedDomains = GetClosedDomains();
            FacadePattern = GetFacadePattern();
        }


        private ushort GetFacadePattern()
        {
            // Four border lines are read, indexed like OpenDomains; sides with an even index are
            // measured on X and odd ones on Y.
            PFLine[] borderLines = OuterBoundingBox.ToPolygon().ExplodeToLines();
            bool[] pattern = new bool[16];
            for (int i = 0; i < 4; i++)
            {
                PFLine borderLine = borderLines[i];
                Domain[] partition = (i % 2 == 0 ? borderLine.XDomain() : borderLine.YDomain()).Split(4);
                if (i >= 2)
                {
                    // Reverses the quarter order for sides 2 and 3, whose segments run in the
                    // negative direction, so that j follows the walk along the boundary instead of
                    // the coordinate axis (given that Split returns quarters in ascending order).
                    Array.Reverse(partition);
                }

                for (int j = 0; j < 4; j++)
                {
                    // A quarter counts as open when the covered length inside it reaches half its
                    // length; a side open over its first 60% marks quarters 0 and 1 but not
                    // quarter 2, which is only 40% covered. Bit i*4+j holds side i, quarter j.
                    if (partition[j].Intersection(OpenDomains[i]).Sum(d => d.Range()) >=
                        partition[j].Range() * 0.5) pattern[i * 4 + j] = true;
                }
            }

            return pattern.ToUShort();
        }

        private List<Domain>[] GetClosedDomains()
        {
            List<Domain>[] result = new List<Domain>[4];
            for (int i = 0; i < OpenDomains.Length; i++)
            {
                Domain boundingBoxDomain = (i % 2 == 0 ? OuterBoundingBox.X : OuterBoundingBox.Y);
                // The closed intervals are whatever remains of the box extent on that axis after
                // the open intervals are removed.
                result[i] = boundingBoxDomain.Subtract(OpenDomains[i]);
            }

            return result;
        }


        private List<Domain>[] GetOpenDomains(IEnumerable<PFPoly> facades, PFPolygon boundRect)
        {
            PFPolygon boundary = boundRect.DeepCopy();
            boundary.MakeCCW();
            List<Domain>[] domains = Enumerable.Range(0, 4).Select(i => new List<Domain>()).ToArray();
            foreach (var facade in facades)
            {
                var lines = facade.ExplodeToLines();

                foreach (var line in lines)
                {
                    // Each line is aligned to the counter-clockwise boundary before its direction
                    // is read, so the direction of travel decides which list it joins.
                    line.AlignWithPolygon(boundary);

                    var xDom = line.XDomain();
                    if (xDom.Range() > 0)
                    {
                        // A segment moving in +X goes to list 0 and any other goes to list 2; a
                        // sloped segment adds to both an X and a Y list, and zero extents are
                        // skipped.
                        if (line.End().X > line.Start().X) domains[0].SafeAdd(xDom);
                        else domains[2].SafeAdd(xDom);
                    }

                    var yDom = line.YDomain();
                    if (yDom.Range() > 0)
                    {
                        if (line.End().Y > line.Start().Y) domains[1].SafeAdd(yDom);
                        else domains[3].SafeAdd(yDom);
                    }
                }
            }
            for (int i = 0; i < domains.Length; i++)
            {
                // Overlapping pieces from different facades are merged, so the coverage sums in
                // GetFacadePattern count each stretch only once.
                domains[i] = MultiDomain.UnionDomains(domains[i]).ToList();
            }

            return domains;
        }
    }
}
