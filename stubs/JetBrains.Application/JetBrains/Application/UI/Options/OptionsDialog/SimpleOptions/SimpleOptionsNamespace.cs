// Stands in for the host platform's simple options namespace, which the entry points import without taking a type from it.

namespace JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions;

public static class SimpleOptionsNamespace
{
}
