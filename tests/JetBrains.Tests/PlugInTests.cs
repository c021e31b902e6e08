/*
 * Checks the build steps and component zones for bundled plug-ins. One test runs all build steps
 * against the temp folder and flattens what every step produced into one list, which each
 * assertion then filters by artifact type. The other starts one component container with no zones
 * and one with three zones, and compares which components exist.
 */
using System;
using System.IO;
using System.Linq;
using Host.Jobs;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.DepsJson;
using JetBrains.Application.BuildScript.PreCompile.Autofix;
using JetBrains.dotCover.EntryPoints.Rider.BuildScript;
using JetBrains.Lifetimes;
using JetBrains.RdBackend.Common.Env;
using JetBrains.ReSharper.Daemon.Syntax;
using JetBrains.ReSharper.Plugins.Json;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Install;
using JetBrains.Rider.Plugins.Verse.Application.Protocol;

public class PlugInTests
{
  [Fact]
  public void BuildStepsShipThePlugInsWithTheIde()
  {
    using var definition = new LifetimeDefinition();
    // Run returns each step together with the artifacts it produced.
    var artifacts = BuildStepsJob.Runner(definition.Lifetime, Path.GetTempPath()).Run().SelectMany(s => s.Produced).ToList();

    // Names are sorted before the comparison, so the order in which steps produce them does not
    // matter.
    Assert.Equal(new[] { "DotCoverRider", "DpaRider", "Verse" }, artifacts.OfType<RiderBundledProductArtifact>().Select(a => a.ProductTechnicalName).OrderBy(n => n));
    // Unlike the names above, these constants are compared in the order produced.
    Assert.Equal(new[] { "$(DefineConstants)", "RIDER" }, artifacts.OfType<AutofixAllowedDefineConstant>().Select(a => a.DefineConstant));
    // Single also proves that exactly one packaging component carries product info.
    Assert.Equal("Rider", artifacts.OfType<SubplatformComponentForPackagingFast>().Single(c => c.Metadata.ProductInfo != null).Metadata.ProductInfo.ProductTechnicalName);
    // The coverage plug-in (034) is among the subplatforms on sources, so its packaging metadata complements the IDE.
    Assert.Equal("Rider", artifacts.OfType<SubplatformComponentForPackagingFast>().Single(c => c.SubplatformName.Equals(DotCoverRiderPluginProduct.ThisSubplatformName)).Metadata.Spec.ComplementedProductName);
    // The product icon, the stack worker's (013) and the DPA backend's (040) runtime settings files, the backend's extra
    // content, and a deps.json for each of the two as host; the backend's launchers and app config give none here.
    Assert.Equal(new[] { "Rider.ico", "JetBrains.ClrStack.Worker.windows.runtimeconfig.json", "JetBrains.ClrStack.Worker.netcore.runtimeconfig.json",
        "JetBrains.DPA.Protocol.Backend.runtimeconfig.json", "JetBrains.DPA.Protocol.Backend.windows.runtimeconfig.json", "content.txt" },
      artifacts.OfType<SubplatformFileForPackagingFast>().Select(f => Path.GetFileName(f.File.Origin.FullPath)));
    // One deps.json per host, in the order produced.
    Assert.Equal(new[] { "JetBrains.ClrStack.Worker", "JetBrains.DPA.Protocol.Backend" }, artifacts.OfType<DepsJsonFile>().Select(d => d.Host));
  }

  [Fact]
  public void ComponentsAreCreatedOnlyWhenTheirZonesAreOn()
  {
    using var definition = new LifetimeDefinition();
    // No zone types are passed, so no zone is on in this container.
    var (_, _, off) = ZonesJob.Start(definition.Lifetime, Array.Empty<Type>());
    var (_, _, on) = ZonesJob.Start(definition.Lifetime, new[] { typeof(IRiderFeatureZone), typeof(ILanguageJsonNewZone), typeof(IReSharperHostNetFeatureZone) });

    // With no zones on, the host component is absent and no highlighting manager exists.
    Assert.Null(off.TryGetComponent<FrontendBackendHost>());
    Assert.Empty(off.GetComponents<SyntaxHighlightingManager>());
    Assert.True(on.GetComponent<FrontendBackendHost>().IsAvailable);
    // With the zones on, exactly one manager exists, and it returns null from CreateProcess when
    // given nulls.
    Assert.Null(Assert.Single(on.GetComponents<SyntaxHighlightingManager>()).CreateProcess(null, null, null));
  }
}
