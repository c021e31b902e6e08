/*
 * Zone marker for this namespace: its components load only when the DPA, PSI features
 * implementation, C# language, daemon and code-editing zones are all active.
 */
using DPA.Core.Presentation.Impl;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ReSharper.Feature.Services;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Resources.Shell;

namespace DPA.Core.PsiComponents {
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDpaZone>, IRequire<PsiFeaturesImplZone>, IRequire<ILanguageCSharpZone>,
                            IRequire<DaemonZone>, IRequire<ICodeEditingZone> {
  }
}
