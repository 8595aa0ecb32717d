using System;

namespace Utils
{
    public static class Encryption
    {
        /// <summary>
        /// The built-in plan library ships encrypted and is not read here: this always throws.
        /// Plans come from plain JSON libraries instead.
        /// </summary>
        public static string Decrypt(string encrypted)
        {
            throw new NotSupportedException(
                "The built-in plan library is encrypted and cannot be read here; load a plain JSON plan library instead.");
        }
    }
}
