// Stands in for the host platform's UI utilities namespace, which the coverage plug-in imports without taking a type from it.

namespace JetBrains.Application.UI.Utils;

public static class UIUtilsNamespace
{
}
