/*
 * Declares the zone requirements for the navigation actions namespace. Its components depend on
 * both the PSI features implementation zone and the C# language zone. If either zone is absent,
 * the navigation action above is not loaded.
 */
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.Features;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Navigation;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Feature.Services.Navigation;
using JetBrains.ReSharper.Feature.Services.Navigation.CustomNavigation;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Psi.Impl.Shared.ContextActions;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Navigation;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;
using JetBrains.Util.Extension;
using JetBrains.Util.Logging;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.Navigation
{
  /// <summary>
  /// The class body stays empty because the requirements are carried entirely by the IRequire
  /// interfaces.
  /// </summary>
  [ZoneMarker]
  public class ZoneMarker : IRequire<PsiFeaturesImplZone>, IRequire<ILanguageCSharpZone>
  {
  }
}
