/*
 * Holds metadata for one plan: whether the input was parsed into rooms, whether the plan came from
 * the library and its index there, its country and a fit score.
 */
using Dorvomex.PlanLibrary.Meta;

namespace Dorvomex.Entities
{
    public class PlanMeta
    {
        /// <summary>
        /// Defaults to true, so parsing counts as correct until the setter says otherwise.
        /// </summary>
        bool parsedInputToRoomsCorrectly = true;
        bool fromLibrary;
        public bool ParsedInputToRoomsCorrectly
        { 
            get { return parsedInputToRoomsCorrectly; } 
            set { parsedInputToRoomsCorrectly = value; } 
        }

        public PlanMeta(bool fromLibrary)
        {
            this.FromLibrary = fromLibrary;
        }

        public bool FromLibrary
        {
            get { return fromLibrary; }
            set { fromLibrary = value; }
        }

        int libIndex;

        public int LibIndex
        {
            get { return libIndex; }
            set { libIndex = value; }
        }

        Country country;

        public Country Country
        {
            get { return country; }
            set { country = value; }
        }

        double fitScore;
        public double FitScore
        {
            get { return fitScore; }
            set { fitScore = value; }
        }
    }
}
