// Stands in for the host platform's icon drawn with an effect (grayed, faded) over a base icon.
using JetBrains.UI.Icons;

namespace JetBrains.Application.Icons.EffectsOnIcons;

public sealed class EffectOnIconId : IconId
{
  public EffectOnIconId(IconId baseIcon, string effect) : base(baseIcon.Name + "@" + effect) => BaseIcon = baseIcon;

  public IconId BaseIcon { get; }
}
