using System.Collections.Generic;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.resources.DpaCore.ThemedIcons;
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;
using JetBrains.Application.UI.Controls.BulbMenu.Items;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;

namespace DPA.Core.Highlighters
{
  /// <summary>
  /// The DPA mark in the gutter next to an issue's frame; its actions are the highlighting's quick fixes, which the
  /// bulb menu gets from the highlighting itself.
  /// </summary>
  public class DpaGutterMarkType : IconGutterMarkType
  {
    public DpaGutterMarkType() : base(DpaCoreThemedIcons.ToolWindowIcon.Id)
    {
    }

    public override IAnchor Priority => DpaQuickFixAnchors.RootAnchor;

    public override IEnumerable<BulbMenuItem> GetBulbMenuItems(IHighlighter highlighter) => EmptyArray<BulbMenuItem>.Instance;
  }
}
