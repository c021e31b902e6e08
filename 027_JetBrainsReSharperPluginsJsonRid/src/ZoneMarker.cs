/*
 * Declares that code in this namespace requires both the ILanguageJsonNewZone and
 * IReSharperHostNetFeatureZone zones, so it loads only when both are active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ReSharper.Plugins.Json.Rider;
using JetBrains.RdBackend.Common.Env;

namespace JetBrains.ReSharper.Plugins.Json.Rider
{
  [ZoneMarker]
  // ReSharper disable once RedundantExtendsListEntry
  public class ZoneMarker : IRequire<ILanguageJsonNewZone>, IRequire<IReSharperHostNetFeatureZone>
  {
  }
 }
