// Stands in for the IDE backend's registry of the frontend's text attribute keys: each attribute id is its own key.
using JetBrains.Application;
using JetBrains.Rider.Model;

namespace JetBrains.RdBackend.Common.Features.Daemon.Registration;

[ShellComponent]
public class RiderHighlighterRegistry : IRiderHighlighterRegistry
{
  public TextAttributesKeyModel? GetTextAttributesKeyModel(string attributeId) => new(attributeId);

  public HighlighterPropertiesModel? GetPropertiesOrDefault(string attributeId) => new();
}
