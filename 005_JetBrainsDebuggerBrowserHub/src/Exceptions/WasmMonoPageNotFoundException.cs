/*
 * An exception whose message names a page id the browser doesn't have.
 */
using System;

namespace JetBrains.Debugger.BrowserHub.Exceptions;

public class WasmMonoPageNotFoundException : Exception
{
    public WasmMonoPageNotFoundException(string pageId) : base($"Page '{pageId}' is not available in the browser.")
    {
    }
}
