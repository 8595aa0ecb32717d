/*
 * Holds candidate furniture sets and the index of the preferred one, which Current returns. Rotate
 * and Translate apply the same transform to every set. SetPreferredFurnitureSetToClosest re-points
 * the index by distance.
 */
using System.Collections.Generic;
using ClipperLib;
using Dorvomex.Entities;
using Dorvomex.FurniturePlacing;

namespace Dorvomex.Furnishing.Entities
{
    public class FurnitureDesigner
    {
        public List<FurnitureSet> FurnitureOptions { get; set; } = new List<FurnitureSet>();
        public int PreferredFurnitureOption { get; set; } = 0;
        public Estimator Estimator { get; set; }

        public FurnitureSet Current()
        {
            return FurnitureOptions[PreferredFurnitureOption];
        }

        public void SetPreferredFurnitureSetToClosest(FurnitureSet other)
        {
            // The strict < keeps the first set on ties. An empty list, or distances that never
            // fall below double.MaxValue, leave the index at 0, and Current then throws if the
            // list is empty.
            double minDist = double.MaxValue;
            int index = 0;
            for (int i = 0; i < FurnitureOptions.Count; i++)
            {
                double dist = FurnitureOptions[i].Distance(other);
                if (dist < minDist)
                {
                    minDist = dist;
                    index = i;
                }
            }

            PreferredFurnitureOption = index;
        }


        public void Rotate(IntPoint anchor, double angle)
        {
            for (int i = 0; i < FurnitureOptions.Count; i++)
            {
                FurnitureOptions[i].Rotate(anchor, angle);
            }
        }
        public void Translate(IntPoint vector)
        {
            for (int i = 0; i < FurnitureOptions.Count; i++)
            {
                FurnitureOptions[i].Translate(vector);
            }
        }
    }
}
