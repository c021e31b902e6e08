/*
 * An exception whose message quotes the splash screen URL the application address couldn't be
 * taken from.
 */
using System;

namespace JetBrains.Debugger.BrowserHub.Exceptions;

public class WasmMonoSplashResolutionFailedException : Exception
{
    public WasmMonoSplashResolutionFailedException(string splashUrl) : base($"The application address can't be taken from the splash screen URL '{splashUrl}'.")
    {
    }
}
