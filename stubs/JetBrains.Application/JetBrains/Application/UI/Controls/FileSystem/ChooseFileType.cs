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

  /// <summary>The filter of one extension, for dialogs that take a list of filters.</summary>
  public static ChooseFileType[] Add(string extension, string displayName) => new[] { new ChooseFileType(displayName, extension) };

  public string DisplayName { get; }

  public IReadOnlyList<string> Extensions { get; }
}
