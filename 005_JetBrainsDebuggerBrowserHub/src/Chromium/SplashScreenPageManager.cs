using System;

namespace JetBrains.Debugger.BrowserHub.Chromium;

/// <summary>
/// A splash screen page stands in the browser while the application starts; its URL carries the
/// application's address after "#splash=", escaped.
/// </summary>
public static class SplashScreenPageManager
{
    private const string Marker = "#splash=";

    public sealed record Splash(Uri RealUrl);

    public static bool IsSplashUrl(string? url) => url != null && url.Contains(Marker, StringComparison.Ordinal);

    public static bool TryExtractSplash(string url, out Splash splash)
    {
        splash = null!;
        var index = url.IndexOf(Marker, StringComparison.Ordinal);
        if (index < 0 || !Uri.TryCreate(Uri.UnescapeDataString(url.Substring(index + Marker.Length)), UriKind.Absolute, out var realUrl))
            return false;
        splash = new Splash(realUrl);
        return true;
    }
}
