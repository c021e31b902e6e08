/*
 * An exception whose message names a numeric runtime id missing from the page.
 */
using System;

namespace JetBrains.Debugger.BrowserHub.Exceptions;

public class WasmMonoRuntimeNotFoundException : Exception
{
    public WasmMonoRuntimeNotFoundException(int runtimeId) : base($"Runtime '{runtimeId}' is not available on the page.")
    {
    }
}
