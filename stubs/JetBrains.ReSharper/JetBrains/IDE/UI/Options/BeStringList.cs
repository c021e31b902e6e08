// Stands in for the IDE's list of strings with check boxes; the frontend's add, edit, check and remove call back into the page.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Options;

public sealed class BeStringList : BeControl
{
  private readonly Func<IEnumerable<KeyValuePair<string, bool>>> myGetValues;
  private readonly Action<string, bool> mySetValue;
  private readonly Action<string> myRemoveValue;
  private readonly Action<IReadOnlyList<StringListItem>, StringListItem?> myAddOrEdit;

  public BeStringList(string header, Func<IEnumerable<KeyValuePair<string, bool>>> getValues, Action<string, bool> setValue,
    Action<string> removeValue, Action<IReadOnlyList<StringListItem>, StringListItem?> addOrEdit)
  {
    Header = header;
    myGetValues = getValues;
    mySetValue = setValue;
    myRemoveValue = removeValue;
    myAddOrEdit = addOrEdit;
  }

  public string Header { get; }

  /// <summary>The page's presentation of an item (icon and text); none shows the value itself.</summary>
  public Func<string, (JetBrains.UI.Icons.IconId, JetBrains.Rider.Model.RichTextModel)>? Present { get; init; }

  /// <summary>Each item's text as the list shows it, with its check box.</summary>
  public IEnumerable<string> PresentedItems => Items.Select(item =>
    $"[{(item.Checked ? "x" : " ")}] " + (Present == null ? item.Value : string.Concat(Present(item.Value).Item2.Parts.Select(part => part.Text))));

  public IReadOnlyList<StringListItem> Items => myGetValues().Select(p => new StringListItem(this, p.Key, p.Value)).ToList();

  public void SetValue(string value, bool isChecked) => mySetValue(value, isChecked);

  public void RemoveValue(string value) => myRemoveValue(value);

  /// <summary>
  /// The add button (no selection) or the edit button (an item selected).
  /// </summary>
  public void AddOrEdit(StringListItem? selected) => myAddOrEdit(Items.Count > 0 ? Items : new[] { new StringListItem(this, "", true) }, selected);
}
