/*
 * An exception whose message names a browser id as not attached.
 */
using System;

namespace JetBrains.Debugger.BrowserHub.Exceptions;

public class WasmMonoBrowserNotFoundException : Exception
{
    public WasmMonoBrowserNotFoundException(string browserId) : base($"Browser '{browserId}' is not attached.")
    {
    }
}
