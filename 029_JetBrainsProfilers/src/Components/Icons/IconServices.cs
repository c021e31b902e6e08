/*
 * Turns icon identifiers into icon models that can be sent over the protocol. IconHost.Transform
 * looks each identifier up in a 1024-slot direct-mapped cache and, on a miss, hands it to the one
 * shared IconSerializationVisitor. The visitor dispatches on the concrete identifier type and
 * recurses through composite, rotated and effect wrappers. TransformAsSvgBody works separately: it
 * renders a compiled icon in a light and a dark theme as SVG bytes, keeps the result per
 * identifier, and gives each result a new identity from an atomic counter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Icons;
using JetBrains.Application.Icons.Animation;
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.Application.Icons.EffectsOnIcons;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Icons;
using JetBrains.Application.UI.Icons.ColorIcons;
using JetBrains.Application.UI.Icons.ComposedIcons;
using JetBrains.Application.UI.Icons.Shell;
using JetBrains.Application.UI.Icons.ToolWindowLocationIcons;
using JetBrains.Diagnostics;
using JetBrains.IDE.UI;
using JetBrains.Rd;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;
using JetBrains.UI.Icons.CompiledIcons;
using JetBrains.Util;
using JetBrains.Util.Caches;
using JetBrains.Util.Extension;
using JetBrains.Util.Icons;
using JetBrains.Util.Media;

namespace JetBrains.Profilers.Components.Icons
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class IconHost : IconHostBase
  {
    private readonly IconSerializationVisitor myIconSerializationVisitor;
    private readonly IconTheme myLightTheme;
    private readonly IconTheme myDarkTheme;
    private readonly IIconIdOwner2 myCompiledIconOwner;

    public IconHost([NotNull] CompiledIconCsIdOwner compiledIconOwner, IProtocol protocol,
      IShellLocks shellLocks)
      : base(shellLocks, protocol)
    {
      // Only TryGetImage2 in TransformAsSvgBody uses the two themes, to choose which image variant
      // comes back for each one.
      myLightTheme = IconTheme.FromAspectsUnsorted(GenericIconThemeAspect.Gray,
        new IconThemeAspect("Rider", 2, "RiderLight"));
      myDarkTheme = IconTheme.FromAspectsUnsorted(GenericIconThemeAspect.GrayDark,
        new IconThemeAspect("Rider", 2, "RiderDark"));
      myCompiledIconOwner = compiledIconOwner;

      // One visitor serves every Transform call and is passed to GetOrCreate as state, so the
      // factory lambda captures nothing.
      myIconSerializationVisitor = new IconSerializationVisitor(this);
    }

    public override IconModel Transform(IconId iconId)
    {
      // A null identifier returns null before the cache is touched.
      if (iconId == null)
        return null;
      // In a direct-mapped cache each key has a single slot, and a different identifier landing in
      // that slot replaces the entry, so the same identifier may be converted more than once.
      return myCache.GetOrCreate(iconId, myIconSerializationVisitor, (input, visitor) => visitor.Accept(input));
    }

    private readonly DirectMappedCache<IconId, IconModel>
      myCache = new DirectMappedCache<IconId, IconModel>(1024);

    /// <summary>
    /// Nothing in the shown code removes entries, so this map grows with each distinct compiled
    /// identifier passed in.
    /// </summary>
    private readonly ConcurrentDictionary<CompiledIconCsId, ImageIconModel> myExtractedSvgStrings =
      new ConcurrentDictionary<CompiledIconCsId, ImageIconModel>();

    private long mySvgIdentity;

    [NotNull]
    internal IconModel TransformAsSvgBody(CompiledIconCsId compiledIconCsId)
    {
      // Under contention GetOrAdd may run the factory more than once for one key while storing
      // only one result, so identities from the counter can skip values.
      return myExtractedSvgStrings.GetOrAdd(compiledIconCsId, id =>
      {
        var lightImage = myCompiledIconOwner.TryGetImage2(compiledIconCsId, myLightTheme, null);
        var darkImage = myCompiledIconOwner.TryGetImage2(compiledIconCsId, myDarkTheme, null);

        // Example: FullName "Pack.Icon" gives left "Pack" and right ".Icon", so the dark source is
        // named "Pack_dark.Icon".
        var left = compiledIconCsId.FullName.SubstringBeforeLast(".");
        var right = compiledIconCsId.FullName.SubstringAfterLast(".");
        if (right.Length > 0)
          right = "." + right;

        // The size comes from the light image only and is at least 1x1; it is later cast to int,
        // which drops any fraction.
        var maxIconSize = JetRects.Max(lightImage.GetLogicalSize(), new JetSize(1, 1));
        var lightIconSource = new IconSource(compiledIconCsId.FullName,
          Encoding.UTF8.GetBytes(TiImageConverter.ToTiSvg(lightImage)));

        var darkIconSource = new IconSource(left + "_dark" + right,
          Encoding.UTF8.GetBytes(TiImageConverter.ToTiSvg(darkImage)));

        // The model id and the sources share this identity so the two records can be matched.
        var identity = Interlocked.Increment(ref mySvgIdentity);
        var imageIconModelId = new ImageIconModelId(identity, compiledIconCsId.FullName, null, null);

        var imageIconSources =
          new ImageIconSources(identity, compiledIconCsId.FullName, new List<IconSource> { lightIconSource, darkIconSource }, 0);

        return new ImageIconModel(imageIconModelId, (int)maxIconSize.Width, (int)maxIconSize.Height, imageIconSources);
      });
    }
  }

  internal class IconSerializationVisitor
  {
    private readonly IconHost myIconHost;

    public IconSerializationVisitor([NotNull] IconHost iconHost)
    {
      myIconHost = iconHost;
    }

    [NotNull]
    public IconModel Accept(IconId iconId)
    {
      return Visit(iconId);
    }

    [NotNull]
    private IconModel Visit(IconId iconId)
    {
      // Case order matters: the first pattern the identifier matches wins.
      switch (iconId)
      {
        case CompositeIconId compositeIconId:
          return VisitComposite(compositeIconId);
        case CompiledIconId compiledIconId:
          return VisitCompiled(compiledIconId);
        case CompiledIconCsId compiledIconCsId:
          return VisitCompiledCs(compiledIconCsId);
        case RotatedIconId rotatedIconId:
          return VisitRotated(rotatedIconId);
        case ShellFileIconId shellFileIconId:
          return VisitShellFileIconId(shellFileIconId);
        case EffectOnIconId effectOnIconId:
          return VisitEffectOnIconId(effectOnIconId);
        case ColorIconId colorIconId:
          return VisitColorIconId(colorIconId);
        case ToolWindowLocationIconId locationIconId:
          return VisitToolWindowLocationIconId(locationIconId);
      }

      Assertion.Fail("Unsupported IconId type {0}", iconId.GetType().FullName);
      return null;
    }

    [NotNull]
    private static IconModel VisitColorIconId([NotNull] ColorIconId colorIconId)
    {
      return new ColorIconModel(new RgbaColor(colorIconId.Color.R, colorIconId.Color.G,
        colorIconId.Color.B, colorIconId.Color.A));
    }

    [NotNull]
    private static IconModel VisitToolWindowLocationIconId([NotNull] ToolWindowLocationIconId locationIconId)
    {
      return new ToolWindowLocationIconModel(locationIconId.ToolWindowId);
    }

    [NotNull]
    private IconModel VisitShellFileIconId([NotNull] ShellFileIconId shellFileIconId)
    {
      return new ShellIconModel(shellFileIconId.ExtensionWithDot);
    }

    [NotNull]
    private IconModel VisitComposite([NotNull] CompositeIconId compositeIconId)
    {
      // Each part is converted recursively, and every offset is zero, so all parts are drawn at
      // the same origin. The same list serves as both the X and Y offsets; three parts give
      // [0,0,0].
      var parts = compositeIconId.Parts.Select(Visit).ToList();
      var offsetXs = new List<int>(parts.Count);
      for (var i = 0; i < parts.Count; i++)
        offsetXs.Add(0);
      return new CompositionIconModel(parts, offsetXs, offsetXs);
    }

    [NotNull]
    private IconModel VisitCompiled([NotNull] CompiledIconId compiledIconId)
    {
      return new ImageSourceIconModel(compiledIconId.IconPack.Value, compiledIconId.IconName);
    }

    [NotNull]
    private IconModel VisitCompiledCs([NotNull] CompiledIconCsId compiledIconCsId)
    {
      // A nested icon class takes its pack identifier from the enclosing type's name; a top-level
      // class goes into "Ungrouped". The icon name is the runtime type's own name.
      var type = compiledIconCsId.BindToIconClassRuntimeType();
      var iconPackIdentifier = type.DeclaringType != null
        ? ThemedIconConventions.MakeIconPackIdentifier(type.DeclaringType.Name)
        : "Ungrouped";
      var iconId = type.Name;

      return new ImageSourceIconModel(iconPackIdentifier, iconId);
    }

    [NotNull]
    private IconModel VisitEffectOnIconId([NotNull] EffectOnIconId effectOnIconId)
    {
      // The effect is dropped, and only the base icon is serialized.
      return Visit(effectOnIconId.BaseIcon);
    }

    [NotNull]
    private IconModel VisitRotated([NotNull] RotatedIconId rotatedIconId)
    {
      return new RotatedIconModel(Visit(rotatedIconId.StaticIcon));
    }
  }
}
