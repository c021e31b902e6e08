/*
 * Checks how the icon host turns a composed icon id into a composition model. The host is built
 * from a fresh lifetime, shell protocol and threading object. The model must keep the parts in the
 * order given, and the greyed-effect part must come back as the plain base image.
 */
using JetBrains.Application.Hosting;
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.Application.Icons.EffectsOnIcons;
using JetBrains.Application.UI.Icons.ColorIcons;
using JetBrains.Application.UI.Icons.ComposedIcons;
using JetBrains.Lifetimes;
using JetBrains.Profilers.Components.Icons;
using JetBrains.Rider.Model;
using JetBrains.Util.Media;

namespace JetBrains.Profilers.Tests;

/// <summary>The UI process's icon host turns the platform's icon ids into the models the IDE draws.</summary>
public class IconHostTests
{
  /// <summary>
  /// These empty nested types exist only so their type can serve as a compiled icon id. The
  /// expected image source pairs "Profiler" with "Snapshot", which match the outer and inner type
  /// names.
  /// </summary>
  private sealed class ProfilerThemedIcons
  {
    public sealed class Snapshot
    {
    }
  }

  [Fact]
  public void CompositeIconsKeepTheirPartsAndEffectsDrawTheBaseIcon()
  {
    using var lifetimeDefinition = new LifetimeDefinition();
    var host = new IconHost(new CompiledIconCsIdOwner(), new ShellProtocol(lifetimeDefinition.Lifetime), new JetBrains.Application.Threading.Threading());
    var snapshot = new CompiledIconCsId(typeof(ProfilerThemedIcons.Snapshot));

    // If the host returns any other model type for a composite id, this cast throws.
    var model = (CompositionIconModel)host.Transform(CompositeIconId.Compose(
      new EffectOnIconId(snapshot, "grayed"), new ColorIconId(new JetRgbaColor(255, 0, 0, 255))));

    Assert.Equal(new IconModel[] { new ImageSourceIconModel("Profiler", "Snapshot"), new ColorIconModel(new RgbaColor(255, 0, 0, 255)) }, model.Parts);
    // Both parts sit at the same horizontal offset of zero, one for each part.
    Assert.Equal(new[] { 0, 0 }, model.OffsetsX);
  }
}
