/*
 * Small extension helpers: one returns a copy of an array without one element, which splits a
 * command word from its arguments, and one maps a tile to the letter used in the map protocol.
 */
using System;

namespace RidR.Extensions
{
    public static class RidRExtensions
    {
        /// <summary>
        /// Removes the element at the specidifed index of an ARRAY and returns the new smaller array
        /// </summary>
        public static T[] RemoveAt<T>(this T[] source, int index)
        {
            // The result is one element shorter; on a one-element array it is empty, e.g. ["ACK"]
            // with index 0 gives [].
            var dest = new T[source.Length - 1];

            if (index > 0)
                Array.Copy(source, 0, dest, 0, index);

            // Copies the tail after index, shifted left by one; this is skipped when the last
            // element is removed.
            if (index < source.Length - 1)
                Array.Copy(source, index + 1, dest, index, source.Length - index - 1);

            return dest;
        }

        public static char toChar(this TileType tile)
        {
            switch (tile)
            {
                case TileType.Floor:
                    return 'F';

                case TileType.Rift:
                    return 'R';

                case TileType.Wall:
                    return 'W';

                case TileType.Crystal:
                    return 'C';
                default:
                    throw new ArgumentException("No valid TileType was provided.");
            }
        }

    }
}
