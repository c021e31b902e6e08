/*
 * Holds a Count and a Depth as a mutable value with value equality. Equality, hashing, text output
 * and deconstruction all read these two fields in the same order.
 */
namespace DPA.Core.DataCollector.Dal.Clr
{
    using System;

    public struct GcStop : IEquatable<GcStop>
    {
        private int _count;
        private int _depth;

        public GcStop(int Count, int Depth)
        {
            _count = Count;
            _depth = Depth;
        }

        /// <summary>
        /// The getters are marked readonly, so they can be read from readonly copies without a
        /// defensive copy. A setter changes only the copy it runs on, so setting Count on a value
        /// fetched from a list indexer leaves the list entry unchanged.
        /// </summary>
        public int Count
        {
            readonly get => _count;
            set => _count = value;
        }

        public int Depth
        {
            readonly get => _depth;
            set => _depth = value;
        }

        /// <summary>
        /// Count 3 and Depth 1 print as GcStop { Count = 3, Depth = 1 }. PrintMembers always
        /// returns true, so the space before the closing brace is always written.
        /// </summary>
        public override readonly string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("GcStop");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private readonly bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("Count = ");
            builder.Append(Count.ToString());
            builder.Append(", Depth = ");
            builder.Append(Depth.ToString());
            return true;
        }

        public static bool operator !=(GcStop left, GcStop right)
        {
            return !(left == right);
        }

        public static bool operator ==(GcStop left, GcStop right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// An int hashes to itself, so Count 1 and Depth 2 give 1 * -1521134295 + 2 = -1521134293.
        /// Changing either field through its setter changes this value.
        /// </summary>
        public override readonly int GetHashCode()
        {
            return System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_count) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_depth);
        }

        public override readonly bool Equals(object? obj)
        {
            return obj is GcStop && Equals((GcStop)obj);
        }

        public readonly bool Equals(GcStop other)
        {
            return System.Collections.Generic.EqualityComparer<int>.Default.Equals(_count, other._count) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(_depth, other._depth);
        }

        public readonly void Deconstruct(out int Count, out int Depth)
        {
            Count = this.Count;
            Depth = this.Depth;
        }
    }
}
