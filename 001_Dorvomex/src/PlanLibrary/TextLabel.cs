/*
 * Pairs a point with a name string, both settable after construction.
 */
using Geometry;

namespace Dorvomex.PlanLibrary
{
    public class TextLabel
    {
        private PFPoint _point;

        public PFPoint Point
        {
            get { return _point; }
            set { _point = value; }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public TextLabel(PFPoint point, string name)
        {
            Point = point;
            Name = name;
        }
    }
}
