// Stand-in for the platform's Win32 structure that marks a file to be deleted when its last handle closes.
namespace JetBrains.Interop.WinApi
{
  public struct FILE_DISPOSITION_INFORMATION
  {
    public bool DeleteFile;
  }
}
