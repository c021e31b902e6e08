using System;
using System.IO;
using System.Threading;

namespace DPA.Core.Util
{
  /// <summary>
  /// A named event that other processes of this machine can open and set: a file in the temporary folder that holds
  /// "1" once set. The instance that created it removes it on Close.
  /// </summary>
  public sealed class UnixEventWaitHandle : IDisposable
  {
    private readonly string myPath;
    private readonly bool myCreatedNew;
    private readonly EventResetMode myMode;

    private UnixEventWaitHandle(string path, bool createdNew, EventResetMode mode)
    {
      myPath = path;
      myCreatedNew = createdNew;
      myMode = mode;
    }

    public static UnixEventWaitHandle Create(bool initialState, EventResetMode mode, string name, out bool createdNew)
    {
      var path = Path.Combine(Path.GetTempPath(), name + ".event");
      try
      {
        using (var stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
          stream.WriteByte(initialState ? (byte)'1' : (byte)'0');
        createdNew = true;
      }
      catch (IOException) when (File.Exists(path))
      {
        createdNew = false;
      }

      return new UnixEventWaitHandle(path, createdNew, mode);
    }

    public void Set() => File.WriteAllText(myPath, "1");

    /// <summary>
    /// Says whether the event is set now; an auto-reset event is reset by the wait that saw it.
    /// </summary>
    public bool WaitOne(int millisecondsTimeout)
    {
      var isSet = File.Exists(myPath) && File.ReadAllText(myPath) == "1";
      if (isSet && myMode == EventResetMode.AutoReset)
        File.WriteAllText(myPath, "0");
      return isSet;
    }

    public void Close()
    {
      if (myCreatedNew)
        File.Delete(myPath);
    }

    public void Dispose() => Close();
  }
}
