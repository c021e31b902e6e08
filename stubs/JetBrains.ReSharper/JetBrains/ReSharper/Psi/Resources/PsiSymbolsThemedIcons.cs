// Stands in for the IDE's code symbol icons.
using JetBrains.UI.Icons;

namespace JetBrains.ReSharper.Psi.Resources;

public static class PsiSymbolsThemedIcons
{
  public sealed class AnonymousMethod { public static readonly IconId Id = new(nameof(AnonymousMethod)); }

  public sealed class Class { public static readonly IconId Id = new(nameof(Class)); }

  public sealed class Constructor { public static readonly IconId Id = new(nameof(Constructor)); }

  public sealed class Event { public static readonly IconId Id = new(nameof(Event)); }

  public sealed class ExtensionMethod { public static readonly IconId Id = new(nameof(ExtensionMethod)); }

  public sealed class Interface { public static readonly IconId Id = new(nameof(Interface)); }

  public sealed class Method { public static readonly IconId Id = new(nameof(Method)); }

  public sealed class ModifiersInternal { public static readonly IconId Id = new(nameof(ModifiersInternal)); }

  public sealed class ModifiersPrivate { public static readonly IconId Id = new(nameof(ModifiersPrivate)); }

  public sealed class ModifiersProtected { public static readonly IconId Id = new(nameof(ModifiersProtected)); }

  public sealed class ModifiersProtectedInternal { public static readonly IconId Id = new(nameof(ModifiersProtectedInternal)); }

  public sealed class ModifiersStatic { public static readonly IconId Id = new(nameof(ModifiersStatic)); }

  public sealed class Namespace { public static readonly IconId Id = new(nameof(Namespace)); }

  public sealed class Property { public static readonly IconId Id = new(nameof(Property)); }
}
