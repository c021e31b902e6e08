using System;
using System.Diagnostics;
using System.IO;
using JetBrains.Lifetimes;
using JetBrains.Serialization;

namespace JetBrains.ClrStack.Worker;

public static partial class RunProcessHelper
{
  /// <summary>
  /// Runs this program in execute mode under the 32-bit .NET host, has it write the binary result to a
  /// temporary file named by <see cref="SerializeToBytesToEnvVar"/>, and reads that file back. The child is
  /// killed when the lifetime ends.
  /// </summary>
  private static T Run32BitProcessInternal<T>(Lifetime outerLifetime, ExecuteOptions options, Func<UnsafeReader, T> deserialize)
  {
    var resultFile = Path.GetTempFileName();
    try
    {
      var host = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "dotnet", "dotnet.exe");
      var startInfo = new ProcessStartInfo(host)
      {
        Arguments = $"\"{typeof(RunProcessHelper).Assembly.Location}\" {options}",
        UseShellExecute = false,
        RedirectStandardError = true,
      };
      startInfo.Environment[SerializeToBytesToEnvVar] = resultFile;

      using var process = Process.Start(startInfo)!;
      using (outerLifetime.ToCancellationToken().Register(() => process.Kill()))
      {
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        outerLifetime.ThrowIfNotAlive();
        if (process.ExitCode != 0)
          throw new InvalidOperationException($"32-bit worker exited with code {process.ExitCode}: {error}");
      }

      return deserialize(new UnsafeReader(File.ReadAllBytes(resultFile)));
    }
    finally
    {
      File.Delete(resultFile);
    }
  }
}
