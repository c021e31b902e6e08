// Stand-in for the platform's type helpers.
using System;

namespace JetBrains.Application.UI.Extensions
{
  public static class TypeEx
  {
    public static bool Inherits(this Type type, Type baseType) => baseType.IsAssignableFrom(type);
  }
}
