/*
 * An exception whose message names an assembly path as not found on disk.
 */
using System;

namespace JetBrains.Debugger.BrowserHub.Exceptions;

public class WasmAssemblyMissingException : Exception
{
    public WasmAssemblyMissingException(string assemblyPath) : base($"Assembly '{assemblyPath}' is not found on disk.")
    {
    }
}
