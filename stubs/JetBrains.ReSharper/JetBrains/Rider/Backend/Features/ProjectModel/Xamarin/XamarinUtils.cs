// Stands in for the IDE's project kind checks: a Razor SDK project names the Razor or Web SDK in its project file.
using System.IO;
using System.Xml.Linq;
using JetBrains.ProjectModel;

namespace JetBrains.Rider.Backend.Features.ProjectModel.Xamarin;

public static class XamarinUtils
{
  public static bool IsRazorSdkProject(IProject project)
  {
    var file = project.ProjectFileLocation?.FullPath;
    if (file == null || !File.Exists(file)) return false;
    var sdk = (string?)XDocument.Load(file).Root?.Attribute("Sdk");
    return sdk is "Microsoft.NET.Sdk.Razor" or "Microsoft.NET.Sdk.Web" or "Microsoft.NET.Sdk.BlazorWebAssembly";
  }
}
