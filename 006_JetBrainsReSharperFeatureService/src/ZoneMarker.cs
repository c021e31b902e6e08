/*
 * Declares the zones this namespace depends on, so its components load only when the AI, Razor,
 * HTML, C# and Rider model zones are all present.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.Html;
using JetBrains.ReSharper.Psi.Razor;
using JetBrains.Rider.Model;

namespace JetBrains.ReSharper.Feature.Services.AI.Web;

[ZoneMarker]
public class ZoneMarker :
  IRequire<IArtificialIntelligenceZone>,
  IRequire<ILanguageRazorZone>,
  IRequire<ILanguageHtmlZone>,
  IRequire<ILanguageCSharpZone>,
  IRequire<IRiderModelZone>
{
}
