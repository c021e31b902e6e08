/*
 * An exception whose message names a connected page type that can't host a runtime session.
 */
using System;

namespace JetBrains.Debugger.BrowserHub.Exceptions;

public class WasmUnknownConnectedPageType : Exception
{
    public WasmUnknownConnectedPageType(System.Type pageType) : base($"Pages of type '{pageType}' can't host a runtime session.")
    {
    }
}
