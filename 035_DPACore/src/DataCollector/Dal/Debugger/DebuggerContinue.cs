/*
 * Holds a process identifier and a TimeSpan timestamp as an immutable value. Both fields take part
 * in equality, hashing, text output and deconstruction, so two values match only when the process
 * and the exact tick count agree.
 */
namespace DPA.Core.DataCollector.Dal.Debugger
{
    using System;

    /// <summary>
    /// Has the same fields as DebuggerBreak but is a separate type. Equals(object) rejects a boxed
    /// DebuggerBreak even when both fields match.
    /// </summary>
    public readonly struct DebuggerContinue : IEquatable<DebuggerContinue>
    {
        private readonly uint _processId;
        private readonly TimeSpan _timestamp;

        public DebuggerContinue(uint ProcessId, TimeSpan Timestamp)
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
        /// With ProcessId 42 and a timestamp of two seconds, the text is DebuggerContinue {
        /// ProcessId = 42, Timestamp = 00:00:02 }, because TimeSpan's default format leaves out a
        /// zero fraction.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("DebuggerContinue");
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

        public static bool operator !=(DebuggerContinue left, DebuggerContinue right)
        {
            return !(left == right);
        }

        public static bool operator ==(DebuggerContinue left, DebuggerContinue right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Multiplies the ProcessId, read as its int bits, by -1521134295 and adds the TimeSpan
        /// hash taken from its ticks. Values that are equal under Equals always give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return System.Collections.Generic.EqualityComparer<uint>.Default.GetHashCode(_processId) * -1521134295 + System.Collections.Generic.EqualityComparer<TimeSpan>.Default.GetHashCode(_timestamp);
        }

        public override bool Equals(object? obj)
        {
            return obj is DebuggerContinue && Equals((DebuggerContinue)obj);
        }

        public bool Equals(DebuggerContinue other)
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
