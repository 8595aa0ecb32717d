using System;

namespace Utils
{
    /// <summary>
    /// Extension forms of Common's number helpers; `using static Utils.Common` reaches the plain
    /// forms by simple name, `using Utils` reaches these on a double.
    /// </summary>
    public static class NumericExtensions
    {
        public static bool AlmostEqualsZero(this double value)
        {
            return Common.AlmostEqualsZero(value);
        }

        /// <summary>
        /// The value clamped into [min, max].
        /// </summary>
        public static double CapValue(this double value, double min, double max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
