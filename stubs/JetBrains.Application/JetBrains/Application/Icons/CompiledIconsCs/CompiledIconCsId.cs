// Stands in for the host platform's identity of a compiled icon, named by the icon's class.
using System;
using JetBrains.UI.Icons;

namespace JetBrains.Application.Icons.CompiledIconsCs;

public sealed class CompiledIconCsId : IconId
{
  public CompiledIconCsId(Type iconClass) : base(iconClass.Name) => IconClass = iconClass;

  private Type IconClass { get; }

  public string FullName => IconClass.FullName ?? IconClass.Name;

  public Type BindToIconClassRuntimeType() => IconClass;
}
