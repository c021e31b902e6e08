// Stands in for the IDE's JSON language plug-in zone.

namespace JetBrains.ReSharper.Plugins.Json;

public interface ILanguageJsonNewZone
{
}
