/*
 * Defines the gutter mark type for Edit and Continue errors: it shows the debugger's EncError
 * icon, ranks among first-class context items and offers no bulb menu entries.
 */
using System.Collections.Generic;
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;
using JetBrains.Application.UI.Controls.BulbMenu.Items;
using JetBrains.Debugger.Host.Resources;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;

namespace JetBrains.Rider.Roslyn.Host.Daemon
{
  public class EncDebuggerGutterMark: IconGutterMarkType
  {
    public EncDebuggerGutterMark(): base(DebuggerThemedIcons.EncError.Id)
    {
    }

    public override IAnchor Priority => BulbMenuAnchors.FirstClassContextItems;
    public override IEnumerable<BulbMenuItem> GetBulbMenuItems(IHighlighter highlighter)
    {
      // Returns the shared empty array rather than allocating on each call.
      return EmptyArray<BulbMenuItem>.Instance;
    }
  }
}
