// Stands in for the IDE's file-dialog filter entry: a display name and its extensions.
using System.Collections.Generic;

namespace JetBrains.Application.UI.Controls.FileSystem;

public class ChooseFileType
{
  /// <summary>The filter that lets every file through.</summary>
  public static readonly ChooseFileType[] AllFilesOnly = { new ChooseFileType("All files", "*") };

  public ChooseFileType(string displayName, params string[] extensions)
  {
    DisplayName = displayName;
    Extensions = extensions;
  }

  public string DisplayName { get; }

  public IReadOnlyList<string> Extensions { get; }
}
