/*
 * Builds context menus from named groups of tool strip items. ContextMenuStripGroupCollection maps
 * group names to groups and creates a group on first read. GroupedContextMenuStrip lays out the
 * groups in GroupOrdering order, with separators between groups that have items. It fills itself
 * on first opening and refills only after Populated is set back to false.
 * DesignerVerbToolStripMenuItem mirrors a DesignerVerb's state and runs the verb on click.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using JetBrains.Annotations;
using JetBrains.Application.UI.Extensions;

#endregion

namespace System.Windows.Forms.Design
{
  internal class ContextMenuStripGroup
  {
    private List<ToolStripItem> _items;

    public List<ToolStripItem> Items => _items ??= new List<ToolStripItem>();
  }

  internal class ContextMenuStripGroupCollection : DictionaryBase
  {
    public ContextMenuStripGroupCollection()
    {
    }

    public ContextMenuStripGroup this[string key]
    {
      get
      {
        // Reading a missing key stores a new empty group, so this indexer never returns null; use
        // ContainsKey to test without creating one.
        if (!InnerHashtable.ContainsKey(key))
          InnerHashtable[key] = new ContextMenuStripGroup();

        return (ContextMenuStripGroup) InnerHashtable[key];
      }
    }

    public bool ContainsKey(string key)
    {
      return InnerHashtable.ContainsKey(key);
    }

    protected override void OnInsert(object key, object value)
    {
      // These hooks guard inserts made through the IDictionary surface of DictionaryBase; the
      // indexer above writes InnerHashtable directly and skips them.
      if (!(value is ContextMenuStripGroup)) throw new NotSupportedException();
      base.OnInsert(key, value);
    }

    protected override void OnSet(object key, object oldValue, object newValue)
    {
      if (!(newValue is ContextMenuStripGroup)) throw new NotSupportedException();
      base.OnSet(key, oldValue, newValue);
    }
  }

  internal class DesignerVerbToolStripMenuItem : ToolStripMenuItem
  {
    private readonly DesignerVerb _verb;

    public DesignerVerbToolStripMenuItem(DesignerVerb verb)
    {
      _verb = verb;
      Text = verb.Text;
      // State is copied once here; call RefreshItem again to follow later changes to the verb.
      RefreshItem();
    }

    public void RefreshItem()
    {
      if (_verb == null)
        return;
      Visible = _verb.Visible;
      Enabled = _verb.Enabled;
      Checked = _verb.Checked;
    }

    protected override void OnClick([NotNull] EventArgs e)
    {
      // Base OnClick is not called, so Click handlers on this item are not raised; only the verb
      // runs.
      _verb?.Invoke();
    }
  }

  internal class GroupedContextMenuStrip : ContextMenuStrip
  {
    private StringCollection _groupOrdering;
    private ContextMenuStripGroupCollection _groups;
    private bool _populated;

    public bool Populated
    {
      // Setting false makes the next opening rebuild the items.
      set => _populated = value;
    }

    public ContextMenuStripGroupCollection Groups => _groups ??= new ContextMenuStripGroupCollection();

    public StringCollection GroupOrdering => _groupOrdering ??= new StringCollection();

    public void Populate()
    {
      // Groups named in GroupOrdering but absent from Groups are skipped, and groups not named
      // there never appear.
      Items.Clear();
      foreach (string key in GroupOrdering)
      {
        if (key == null) continue;
        if (_groups == null || !_groups.ContainsKey(key)) continue;
        var list = _groups[key].Items;

        // A separator goes in only when items already exist and this group has some: groups A (2
        // items), B (0), C (1) give A1, A2, separator, C1, with no leading or doubled separator.
        if (Items.Count > 0 && list.Count > 0)
          Items.Add(new ToolStripSeparator());
        foreach (var item in list)
          Items.Add(item);
      }

      _populated = true;
    }

    protected override void OnOpening(CancelEventArgs e)
    {
      SuspendLayout();
      if (!_populated)
        Populate();
      RefreshItems();
      ResumeLayout(true);
      PerformLayout();
      // Cancelling when nothing was added keeps an empty menu from opening.
      e.Cancel = Items.Count == 0;
      base.OnOpening(e);
    }

    /// <summary>
    /// Empty hook that runs on every opening, after any population and before layout resumes.
    /// </summary>
    public virtual void RefreshItems()
    {
    }
  }
}
