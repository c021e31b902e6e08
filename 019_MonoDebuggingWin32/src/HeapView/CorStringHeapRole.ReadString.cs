using System;
using System.Text;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.HeapView
{
    public partial class CorStringHeapRole
    {
        /// <summary>
        /// Reads the string's UTF-16 characters from the first element offset; the whole string when no range is given.
        /// </summary>
        private string ReadString((int StartOffset, int Length)? range)
        {
            HResultsEx.AssertSucceeded(CorDebugProcess.GetArrayLayout(myTypeId, out var arrayLayout), "GetArrayLayout fail");
            var (start, length) = range ?? (0, ReadLength());
            var buffer = new byte[length * sizeof(char)];
            var address = HeapReference.ExactValueAddress + arrayLayout.firstElementOffset + (ulong) (start * sizeof(char));
            HResultsEx.AssertSucceeded(
                CorDebugProcess.QIStrong<ICorDebugProcess>().ReadMemory(address, (uint) buffer.Length, buffer, out _), "ReadMemory");
            return Encoding.Unicode.GetString(buffer);
        }
    }
}
