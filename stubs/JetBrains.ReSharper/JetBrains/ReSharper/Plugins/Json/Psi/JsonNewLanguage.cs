// Stands in for the IDE's JSON language type.

namespace JetBrains.ReSharper.Plugins.Json.Psi;

public class JsonNewLanguage
{
}
