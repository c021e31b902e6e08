/*
 * Picks the working directory for starting a debuggee. It uses the given directory if one is set,
 * otherwise the folder that holds the command's executable, otherwise the system temp folder.
 * Whichever path is chosen must be absolute and valid for the OS, or an assertion fails.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Client;

namespace Mono.Debugging.Win32 {
  public static class DebuggerStartInfoUtil {
    [NotNull]
    public static FileSystemPath PrepareWorkingDirectory([NotNull] DebuggerStartInfo startInfo) {
      if (startInfo == null) throw new System.ArgumentNullException(nameof(startInfo));

      FileSystemPath result;
      if (string.IsNullOrEmpty(startInfo.WorkingDirectory)) {
        // No working directory is given
        // Got either the executable folder or temp

        FileSystemPath executableDirectory = FileSystemPath.TryParse(startInfo.Command);
        // The parent folder is taken only when the command parsed to a non-empty path. An
        // unparseable command falls through to the temp path.
        if (!FileSystemPathEx.IsNullOrEmpty(executableDirectory)) {
          executableDirectory = executableDirectory.Parent;
        }
        result = !FileSystemPathEx.IsNullOrEmpty(executableDirectory)
          ? executableDirectory
          : FileSystemDefinition.GetTempPath();
      }
      else {
        result = FileSystemPath.Parse(startInfo.WorkingDirectory);
      }

      result.AssertIsAbsolute();
      result.AssertIsOSCompatible();

      return result;
    }
  }
}
