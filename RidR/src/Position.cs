/*
 * A grid coordinate that remembers whether it was ever given a value, so default(Position) reads
 * as empty, with Manhattan distance and equality on X and Y.
 */
using System;

namespace RidR
{
    public struct Position : IEquatable<Position>
    {
        private int x;
        private int y;
        /// <summary>
        /// Stays false only in a default value; the constructor or either setter sets it.
        /// </summary>
        private bool set;

        public Position(int x, int y)
        {
            this.x = x;
            this.y = y;
            this.set = true;
        }

        public int X { get { return x; } set { x = value; set = true; } }

        public int Y { get { return y; } set { y = value; set = true; } }

        /// <summary>
        /// True for a position that was never given coordinates.
        /// </summary>
        public bool IsEmpty { get { return !set; } }

        public static int ManhattenDistance(Position a, Position b)
        {
            // (1, 2) to (4, 0) is 3 + 2 = 5.
            return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
        }

        public bool Equals(Position other)
        {
            // Ignores set, so an empty position equals new Position(0, 0).
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is Position && Equals((Position)obj);
        }

        public override int GetHashCode()
        {
            // (1, 2) hashes to 397 ^ 2 = 399.
            return X * 397 ^ Y;
        }

        public static bool operator ==(Position a, Position b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Position a, Position b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return X + " " + Y;
        }
    }
}
