// Stands in for the IDE's folder chooser control: the path the user typed or picked, checked by the page's rule.
using System;
using JetBrains.DataFlow;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;

namespace JetBrains.IDE.UI.Options;

public sealed class BeFolderChooser : BeControl
{
  private readonly Func<FileSystemPath, (string, ValidationStates)> myValidate;

  public BeFolderChooser(string text, IProperty<string> folder, Func<FileSystemPath, (string, ValidationStates)> validate)
  {
    Text = text;
    Folder = folder;
    myValidate = validate;
  }

  public string Text { get; }
  public IProperty<string> Folder { get; }

  public (string Message, ValidationStates State) Validate() => myValidate(FileSystemPath.Parse(Folder.Value));
}
