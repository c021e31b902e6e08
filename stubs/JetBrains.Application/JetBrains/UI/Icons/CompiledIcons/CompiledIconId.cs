// Stands in for the host platform's icon named by its icon pack and its name in that pack.
using System;

namespace JetBrains.UI.Icons.CompiledIcons;

public sealed class CompiledIconId : IconId
{
  public CompiledIconId(string iconPack, string iconName) : base(iconPack + "." + iconName)
  {
    IconPack = new Lazy<string>(iconPack);
    IconName = iconName;
  }

  public Lazy<string> IconPack { get; }

  public string IconName { get; }
}
