/*
 * Reads a static web assets manifest from JSON with Newtonsoft's default serializer settings.
 */
using System.IO;
using Newtonsoft.Json;

namespace JetBrains.Debugger.BrowserHub.StaticWebAssets;

public static class ManifestProvider
{
    public static Manifest Parse(Stream stream)
    {
        using var reader = new JsonTextReader(new StreamReader(stream));
        // A JSON null yields no object, so it becomes a JsonException.
        return JsonSerializer.CreateDefault().Deserialize<Manifest>(reader) ?? throw new JsonException("The static web assets manifest is empty");
    }
}
