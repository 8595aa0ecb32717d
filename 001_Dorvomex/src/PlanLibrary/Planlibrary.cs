/*
 * Holds the floorplan array, an Indexer built from it, and custom block definitions. CreateIndexer
 * replaces the Indexer, using each plan's array position as its id. Because of this,
 * RemoveCustomPlans should be followed by another CreateIndexer call before the index is used
 * again.
 */
using System.Collections.Generic;
using Dorvomex.Furnishing.Entities.Block;
using Dorvomex.Library;
using Dorvomex.PlanLibrary.Meta;
using Utils;
using Geometry;

namespace Dorvomex.PlanLibrary
{
    public class Planlibrary
    {
        private LibraryFloorplan[] _floorplans;

        public LibraryFloorplan[] Floorplans
        {
            get { return _floorplans; }
            set { _floorplans = value; }
        }

        private Indexer _indexer;

        public Indexer Indexer
        {
            get { return _indexer; }
            set { _indexer = value; }
        }

        private List<BlockDefinition> _customBlocks;

        public List<BlockDefinition> CustomBlocks
        {
            get { return _customBlocks; }
            set { _customBlocks = value; }
        }

        public Planlibrary(LibraryFloorplan[] floorplans)
        {
            Floorplans = floorplans;
        }

        public void CreateIndexer()
        {
            // Files one plan under each of its keys; its eight facade variants are stored as
            // separate orientation ids.
            void AddPlan(ushort id, LibraryFloorplan plan)
            {
                IndexerInfo indexerInfo = new IndexerInfo(plan);
                Indexer.Areas[indexerInfo.Area].SafeAdd(id);
                Indexer.XDims[indexerInfo.XDim].SafeAdd(id);
                Indexer.YDims[indexerInfo.YDim].SafeAdd(id);
                Indexer.Beds[indexerInfo.Beds].SafeAdd(id);
                Indexer.Baths[indexerInfo.Baths].SafeAdd(id);
                Indexer.Countries[indexerInfo.Country].SafeAdd(id);
                for (int i = 0; i < 8; i++)
                {
                    // For example, plan 3, variant 5 gives 29. The value fits a ushort only while
                    // id stays below 8192.
                    ushort orientationId = (ushort)(id * 8 + i);
                    Indexer.FacadeOrientationTypes[indexerInfo.FacadePatterns[i]].SafeAdd(orientationId);
                }
            }

            Indexer = new Indexer();

            for (ushort i = 0; i < Floorplans.Length; i++)
            {
                AddPlan(i, Floorplans[i]);
            }
        }

        /// <summary>
        /// Maps each array position, which is the id used in Indexer, to the plan's Meta.Id.
        /// </summary>
        public Dictionary<int, int> GetIdDictionary()
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            for (int i = 0; i < Floorplans.Length; i++)
            {
                result.Add(i, Floorplans[i].Meta.Id);
            }

            return result;
        }

        /// <summary>
        /// Shortens Floorplans at the first plan whose Meta.External is true, using Cap; if no plan
        /// is external, the array stays unchanged.
        /// </summary>
        public void RemoveCustomPlans()
        {
            int firstExternal = -1;
            for (int i = 0; i < Floorplans.Length; i++)
            {
                if (Floorplans[i].Meta.External)
                {
                    firstExternal = i;
                    break;
                }
            }

            if (firstExternal == -1)
            {
                return;
            }

            Floorplans = Floorplans.Cap(firstExternal);
        }
    }
}
