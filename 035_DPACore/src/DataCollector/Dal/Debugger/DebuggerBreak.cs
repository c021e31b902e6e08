/*
 * Pairs a process identifier with a TimeSpan timestamp as an immutable value. Equality, hashing,
 * text output and deconstruction all use both fields, so two breaks are equal only for the same
 * process at the same tick count.
 */
namespace DPA.Core.DataCollector.Dal.Debugger
{
    using System;

    public readonly struct DebuggerBreak : IEquatable<DebuggerBreak>
    {
        private readonly uint _processId;
        private readonly TimeSpan _timestamp;

        public DebuggerBreak(uint ProcessId, TimeSpan Timestamp)
        {
            _processId = ProcessId;
            _timestamp = Timestamp;
        }

        public uint ProcessId
        {
            get => _processId;
            init => _processId = value;
        }

        public TimeSpan Timestamp
        {
            get => _timestamp;
            init => _timestamp = value;
        }

        /// <summary>
        /// Timestamp uses TimeSpan's constant format, so ProcessId 42 at one and a half seconds
        /// prints as DebuggerBreak { ProcessId = 42, Timestamp = 00:00:01.5000000 }.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("DebuggerBreak");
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
            builder.Append("ProcessId = ");
            builder.Append(ProcessId.ToString());
            builder.Append(", Timestamp = ");
            builder.Append(Timestamp.ToString());
            return true;
        }

        public static bool operator !=(DebuggerBreak left, DebuggerBreak right)
        {
            return !(left == right);
        }

        public static bool operator ==(DebuggerBreak left, DebuggerBreak right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Multiplies the ProcessId hash, which is the id's own bits as an int, by -1521134295 and
        /// adds the TimeSpan hash, which comes from its tick count.
        /// </summary>
        public override int GetHashCode()
        {
            return System.Collections.Generic.EqualityComparer<uint>.Default.GetHashCode(_processId) * -1521134295 + System.Collections.Generic.EqualityComparer<TimeSpan>.Default.GetHashCode(_timestamp);
        }

        public override bool Equals(object? obj)
        {
            return obj is DebuggerBreak && Equals((DebuggerBreak)obj);
        }

        /// <summary>
        /// TimeSpan equality compares ticks exactly, so timestamps that differ by a single
        /// 100-nanosecond tick make the values unequal.
        /// </summary>
        public bool Equals(DebuggerBreak other)
        {
            return System.Collections.Generic.EqualityComparer<uint>.Default.Equals(_processId, other._processId) && System.Collections.Generic.EqualityComparer<TimeSpan>.Default.Equals(_timestamp, other._timestamp);
        }

        public void Deconstruct(out uint ProcessId, out TimeSpan Timestamp)
        {
            ProcessId = this.ProcessId;
            Timestamp = this.Timestamp;
        }
    }
}
