using System.Collections.Generic;
using JetBrains.Application.UI.Controls.FileSystem;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
  internal static class FileDialogFilterEx
  {
    /// <summary>The extensions a file dialog of the profiler process supports, as the one filter of the IDE's dialog.</summary>
    public static ChooseFileType[] Add(this List<string> supportedFileExtensions) =>
      new[] { new ChooseFileType(string.Join(", ", supportedFileExtensions), supportedFileExtensions.ToArray()) };
  }
}
