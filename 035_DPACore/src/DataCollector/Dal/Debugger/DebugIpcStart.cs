/*
 * Wraps a single thread identifier as an immutable value, with equality, hashing, text output and
 * deconstruction all based on that one field.
 */
namespace DPA.Core.DataCollector.Dal.Debugger
{
    using System;

    /// <summary>
    /// DebugIpcStop has the same shape, but Equals(object) tests for this exact type. A start and a
    /// stop with the same ThreadID therefore never compare equal through object equality.
    /// </summary>
    public readonly struct DebugIpcStart : IEquatable<DebugIpcStart>
    {
        private readonly uint _threadId;

        public DebugIpcStart(uint ThreadID)
        {
            _threadId = ThreadID;
        }

        public uint ThreadID
        {
            get => _threadId;
            init => _threadId = value;
        }

        /// <summary>
        /// ThreadID 7 prints as DebugIpcStart { ThreadID = 7 }.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("DebugIpcStart");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("ThreadID = ");
            builder.Append(ThreadID.ToString());
            return true;
        }

        public static bool operator !=(DebugIpcStart left, DebugIpcStart right)
        {
            return !(left == right);
        }

        public static bool operator ==(DebugIpcStart left, DebugIpcStart right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// A uint hashes to its own bits read as an int, so ThreadID 4294967295 hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            return System.Collections.Generic.EqualityComparer<uint>.Default.GetHashCode(_threadId);
        }

        public override bool Equals(object? obj)
        {
            return obj is DebugIpcStart && Equals((DebugIpcStart)obj);
        }

        public bool Equals(DebugIpcStart other)
        {
            return System.Collections.Generic.EqualityComparer<uint>.Default.Equals(_threadId, other._threadId);
        }

        public void Deconstruct(out uint ThreadID)
        {
            ThreadID = this.ThreadID;
        }
    }
}
