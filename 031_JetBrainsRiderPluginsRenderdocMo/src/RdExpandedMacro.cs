/*
 * An immutable record of one macro expansion: start and end offsets plus the expanded text.
 * Equality and hashing compare all three values. The static Read and Write delegates serialize it
 * as two ints followed by a string. The list serializers in the frontend/backend model build on
 * these delegates, so both must keep the same field order.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Collections;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Rider.Plugins.Renderdoc.Model.FrontendBackend
{
    /// <summary>
    /// Information about macro expansion
    /// </summary>
    public sealed class RdExpandedMacro : IPrintable, IEquatable<RdExpandedMacro>
    {
        public int StartOffset
        {
            get;
            private set;
        }
        
        public int EndOffset
        {
            get;
            private set;
        }
        
        [NotNull]
        public string Expansion
        {
            get;
            private set;
        }
        
        public RdExpandedMacro(int startOffset, int endOffset, [NotNull] string expansion)
        {
            // Expansion is never null after construction, so GetHashCode can call
            // Expansion.GetHashCode without a null guard; the Read delegate also goes through this
            // check.
            if (expansion == null) throw new System.ArgumentNullException("expansion");
            StartOffset = startOffset;
            EndOffset = endOffset;
            Expansion = expansion;
        }
        
        public void Deconstruct(out int startOffset, out int endOffset, [NotNull] out string expansion)
        {
            
            startOffset = StartOffset;
            endOffset = EndOffset;
            expansion = Expansion;
        }
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type rather than assignability, before the cast hands off
            // to the typed Equals.
            if (obj.GetType() != GetType()) return false;
            return Equals((RdExpandedMacro) obj);
        }
        
        public bool Equals(RdExpandedMacro other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // String == compares by value with ordinal rules, so two instances with equal offsets
            // and identical text are equal even when they are different string objects.
            return StartOffset == other.StartOffset && EndOffset == other.EndOffset && Expansion == other.Expansion;
        }
        
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 0;
                // The usual 31-multiplier combination; for offsets 1 and 2 the result is
                // ((0*31+1)*31+2)*31 + Expansion's hash, that is 1023 plus the string hash.
                // unchecked lets large values wrap instead of throwing.
                hash = (hash * 31) + StartOffset.GetHashCode();
                hash = (hash * 31) + EndOffset.GetHashCode();
                hash = (hash * 31) + Expansion.GetHashCode();
                return hash;
            }
        }
        //pretty print
        public void Print(PrettyPrinter printer)
        {
            printer.Println("RdExpandedMacro (");
            using (printer.IndentCookie()) {
                printer.Print("startOffset = "); StartOffset.PrintEx(printer); printer.Println();
                printer.Print("endOffset = "); EndOffset.PrintEx(printer); printer.Println();
                printer.Print("expansion = "); Expansion.PrintEx(printer); printer.Println();
            }
            printer.Print(")"); 
        }
        
        //statics
        
        public static CtxReadDelegate<RdExpandedMacro> Read = (ctx, reader) =>
        {
            // Reads in exactly the order Write emits (start, end, expansion); reordering either
            // delegate alone breaks the wire format.
            var startOffset = reader.ReadInt();
            var endOffset = reader.ReadInt();
            var expansion = reader.ReadString();
            return new RdExpandedMacro(startOffset, endOffset, expansion);
        };
        
        public static CtxWriteDelegate<RdExpandedMacro> Write = (ctx, writer, value) =>
        {
            writer.Write(value.StartOffset);
            writer.Write(value.EndOffset);
            writer.Write(value.Expansion);
        };
        //custom toString
        public override string ToString()
        {
            SingleLinePrettyPrinter printer = new SingleLinePrettyPrinter();
            // ToString reuses Print with a single-line printer, so both outputs always list the
            // same fields.
            Print(printer);
            return printer.ToString();
        }
    }
}
