/*
 * An exception whose message gives a page URL and the reason it failed to load.
 */
using System;

namespace JetBrains.Debugger.BrowserHub.Exceptions;

public class WasmMonoPageFailedToLoadException : Exception
{
    public WasmMonoPageFailedToLoadException(Uri url, string reason) : base($"Page '{url}' failed to load: {reason}")
    {
    }
}
