// Stands in for the host platform's common icons.
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.UI.Icons;

namespace JetBrains.Application.UI.Icons.CommonThemedIcons;

/// <summary>
/// Unlike the platform's generated icon classes, which carry the drawn image, each class here holds
/// only its Id.
/// </summary>
public sealed class CommonThemedIcons
{
  public sealed class AIOptions16 : CompiledIconCsClass
  {
    public static IconId Id = new CompiledIconCsId(typeof(AIOptions16));
  }

  public sealed class Previous : CompiledIconCsClass
  {
    public static IconId Id = new CompiledIconCsId(typeof(Previous));
  }

  public sealed class Filter : CompiledIconCsClass
  {
    public static IconId Id = new CompiledIconCsId(typeof(Filter));
  }

  public sealed class Info : CompiledIconCsClass
  {
    public static IconId Id = new CompiledIconCsId(typeof(Info));
  }

  public sealed class ErrorOn : CompiledIconCsClass
  {
    public static IconId Id = new CompiledIconCsId(typeof(ErrorOn));
  }

  public sealed class Warning : CompiledIconCsClass
  {
    public static IconId Id = new CompiledIconCsId(typeof(Warning));
  }

  public sealed class Next : CompiledIconCsClass
  {
    public static IconId Id = new CompiledIconCsId(typeof(Next));
  }
}
