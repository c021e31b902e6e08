/*
 * Reads a string object from the heap of a paused process. Its length comes from the runtime's
 * array layout for the string's type id plus a direct memory read. Text is read through
 * ReadString, which gets either a (start, length) pair or null when the whole string is wanted.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView
{
    public partial class CorStringHeapRole : CorHeapRoleBase, IStringValueRole<ICorValue>
    {
        private readonly COR_TYPEID myTypeId;

        public CorStringHeapRole(CorReifiedType reifiedType, COR_TYPEID typeId, CorHeapValueReferenceBase valueReference, ICorDebugProcess5 corDebugProcess, IValueFetchOptions creationOptions) : base(reifiedType, valueReference, corDebugProcess, creationOptions)
        {
            myTypeId = typeId;
        }

        public string GetSubstring(int startOffset, int length)
        {
            return ReadString((startOffset, length));
        }

        /// <summary>
        /// The length is not cached: each access queries the layout and reads memory again.
        /// </summary>
        public int Length => ReadLength();

        public string GetString()
        {
            return ReadString(null);
        }

        private int ReadLength()
        {
            HResultsEx.AssertSucceeded(CorDebugProcess.GetArrayLayout(myTypeId, out var arrayLayout),
                "GetArrayLayout fail");

            // countOffset is the distance from the object's start to its length field, taken from
            // the layout.
            var address = HeapReference.ExactValueAddress + arrayLayout.countOffset;

            unsafe
            {
                uint length;
                HResultsEx.AssertSucceeded(
                    CorDebugProcess.QIStrong<ICorDebugProcess>().ReadMemory(address, sizeof(int),
                        (IntPtr)(&length),
                        out var lengthBlob), "ReadMemory");
                // The count is read as four raw bytes into a uint and then cast, so a stored value
                // above int.MaxValue would come back negative.
                var lengthValue = (int) length;
                return lengthValue;
            }

        }
    }
}
