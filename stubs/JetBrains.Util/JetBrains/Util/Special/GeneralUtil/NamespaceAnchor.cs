// Stands in for a namespace of the utility library that the build steps and the CLR debugger import (GeneralUtil, the class, stays in JetBrains.Util).
namespace JetBrains.Util.Special.GeneralUtil
{
  public static class NamespaceAnchor
  {
  }
}
