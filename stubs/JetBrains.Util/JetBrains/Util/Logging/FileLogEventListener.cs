// Stand-in for the platform's file log listener: appends lines to a file that rolls over at a size limit.
using System.IO;

namespace JetBrains.Util.Logging
{
  public class FileLogEventListener : ILogEventListener
  {
    private readonly FileSystemPath myPath;
    private readonly Rolling myRolling;
    private StreamWriter? myWriter;

    public FileLogEventListener(FileSystemPath path) : this(path, true, default)
    {
    }

    public FileLogEventListener(FileSystemPath path, bool append, Rolling rolling)
    {
      myPath = path;
      myRolling = rolling;
      Directory.CreateDirectory(Path.GetDirectoryName(path.FullPath)!);
      myWriter = new StreamWriter(path.FullPath, append) { AutoFlush = true };
    }

    public void OnLogEvent(string text)
    {
      lock (this)
      {
        if (myWriter == null) return;
        myWriter.WriteLine(text);
        if (myWriter.BaseStream.Length >= myRolling.MaxFileSize) Roll();
      }
    }

    /// <summary>Shifts file.N to file.N+1, dropping the oldest, and starts the file anew.</summary>
    private void Roll()
    {
      myWriter!.Dispose();
      var path = myPath.FullPath;
      File.Delete($"{path}.{myRolling.MaxFiles}");
      for (var i = myRolling.MaxFiles - 1; i >= 1; i--)
        if (File.Exists($"{path}.{i}")) File.Move($"{path}.{i}", $"{path}.{i + 1}");
      File.Move(path, $"{path}.1");
      myWriter = new StreamWriter(path, false) { AutoFlush = true };
    }

    public void Dispose()
    {
      lock (this)
      {
        myWriter?.Dispose();
        myWriter = null;
      }
    }

    public sealed class Rolling
    {
      public Rolling(long maxFileSize, int maxFiles)
      {
        MaxFileSize = maxFileSize;
        MaxFiles = maxFiles;
      }

      public long MaxFileSize { get; }

      public int MaxFiles { get; }
    }
  }
}
