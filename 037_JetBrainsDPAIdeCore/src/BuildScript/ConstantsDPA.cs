/*
 * Constant strings for the DPA shell host: its short name, its display name, and the product
 * description used for the Visual Studio plugin.
 */
using DPA.Core;

namespace JetBrains.DPA.Ide.Core.BuildScript
{
  public static class ConstantsDPA
  {
    public const string ShellHostShortName = "DPA";

    public const string ShellPresentableName = "Dynamic Program Analysis";

    public const string VsPluginProductDetails =
      "Process that runs in the background of ReSharper and checks your application for" +
      " various memory allocation issues.";
  }
}
