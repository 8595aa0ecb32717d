/*
 * Holds a shared constant for angle math: a quarter turn in radians.
 */
using System;

namespace Utils
{
    public static class Constants
    {
        /// <summary>
        /// Math.PI / 2 radians is 90 degrees.
        /// </summary>
        public const double Half_Pi = Math.PI / 2;
    }
}
