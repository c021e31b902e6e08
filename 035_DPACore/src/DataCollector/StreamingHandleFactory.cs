/*
 * Creates uniquely named streaming files in a directory and controls whether they are removed once
 * unused. CreateStreamingHandle builds a random name, and CreateHandle retries with fresh names
 * when creation fails, because both platform paths use create-new semantics that fail if the file
 * already exists. On Windows the file is marked delete-on-close so it disappears with its handle,
 * and SetDeleteOnClose can later clear that mark. On other platforms UnlinkStreamingFile removes
 * it.
 */
using System;
using System.ComponentModel;
using System.IO;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector;

[UsedImplicitly]
public class StreamingHandleFactory
{
  public readonly struct FileInfo
  {
    public SafeFileHandle Handle { get; }
    public FileSystemPath Path { get; }

    public FileInfo(SafeFileHandle handle, FileSystemPath path)
    {
      Handle = handle;
      Path = path;
    }
  }


  /// <summary>
  /// Total number of names CreateHandle tries; 16 failures in a row raise an ApplicationException.
  /// </summary>
  private const                  uint    MaxAttempts = 16;
  /// <summary>
  /// Shared by all callers, so GenerateRandomString reads it under a lock on the instance.
  /// </summary>
  private static readonly        Random  ourRandom   = new();
  private static readonly        ILogger ourLogger   = Logger.GetLogger<StreamingHandleFactory>();

  public static unsafe FileInfo CreateStreamingHandle(
    [UsedImplicitly] [NotNull] FileSystemPath dir,
    [UsedImplicitly] Func<string>? nameGen = null, string? ext = null)
  {
    // Default names are jb.dpa, then six base-36 characters, then the extension, which is mms
    // unless ext is given.
    nameGen ??= () => GenerateFilename(ext ?? "mms");

    FileInfo fileInfo = CreateHandle(dir, nameGen, static file =>
    {
      SafeFileHandle? handle = PlatformUtil.IsRunningUnderWindows
        ? new SafeFileHandle((IntPtr)Kernel32Dll.CreateFileW(
          file.FileAccessPath,
          Constants.GENERIC_READ | Constants.GENERIC_WRITE | Constants.DELETE,
          Constants.FILE_SHARE_READ | Constants.FILE_SHARE_WRITE, null, Constants.CREATE_NEW, Constants.FILE_ATTRIBUTE_NORMAL, null), true)
        : file.OpenFileHandle(FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete,
          Constants.FILE_ATTRIBUTE_NORMAL);

      // Marking delete-on-close right after creation ties the file's existence to this handle on
      // Windows, which is why UnlinkStreamingFile does nothing there.
      if (PlatformUtil.IsRunningUnderWindows)
        SetDeleteOnClose(handle, true);
      if (handle.IsInvalid)
        throw new IOException("Can't create mms file", new Win32Exception());

      return handle;
    });

    ourLogger.Trace($"{nameof(CreateStreamingHandle)}: {fileInfo.Path}");

    return fileInfo;
  }

  public static unsafe void SetDeleteOnClose(SafeFileHandle handle, bool deleteFile)
  {
    if (!PlatformUtil.IsRunningUnderWindows) return;
    var dispositionInfo = new FILE_DISPOSITION_INFORMATION
    {
      DeleteFile = deleteFile
    };

    var isOk = Kernel32Dll.SetFileInformationByHandle(handle.DangerousGetHandle().ToPointer(),
      Constants.FILE_INFO_BY_HANDLE_CLASS.FileDispositionInfo,
      &dispositionInfo,
      (uint)sizeof(FILE_DISPOSITION_INFORMATION));

    if (isOk == 0)
      throw new IOException("Can't set file disposition info", new Win32Exception());
  }

  public static void UnlinkStreamingFile(FileSystemPath filePath)
  {
    // On Windows the delete-on-close disposition removes the file when its last handle closes, so
    // only other platforms delete it here.
    if (!PlatformUtil.IsRunningUnderWindows)
      filePath.DeleteFile();
  }

  [NotNull]
  private static unsafe string GenerateRandomString()
  {
    // lowercase chars and digits
    const string chars = "0123456789abcdefghijklmnopqrstuvwxyz";

    uint asciiValue;
    lock (ourRandom)
      asciiValue = (uint)(ourRandom.NextDouble() * 2176782335.0);

    char* randomStr = stackalloc char[6];

    // encode random value as string with base36
    var it = 6;
    // Fills from the last position backwards, taking the lowest base-36 digit each pass; for a
    // value of 100 the result is 00002s, since 100 = 2*36 + 28 and index 28 is s.
    while (it-- > 0)
    {
      randomStr[it] = chars[(byte)(asciiValue % 36)];
      asciiValue /= 36;
    }

    return new string(randomStr, 0, 6);
  }

  private static string GenerateFilename([NotNull] string extWithoutDot)
  {
    if (extWithoutDot == null)
      throw new ArgumentNullException(nameof(extWithoutDot));
    return "jb.dpa." + GenerateRandomString() + "." + extWithoutDot;
  }

  private static FileInfo CreateHandle(
    [NotNull] FileSystemPath dir, [NotNull] Func<string> generateUniquePair, [NotNull] Func<FileSystemPath, SafeFileHandle> creator)
  {
    if (dir == null)
      throw new ArgumentNullException(nameof(dir));
    if (generateUniquePair == null)
      throw new ArgumentNullException(nameof(generateUniquePair));
    if (creator == null)
      throw new ArgumentNullException(nameof(creator));
    if (!dir.IsAbsolute)
      throw new ArgumentException(@"dir");

    if (!dir.ExistsDirectory)
      dir.CreateDirectory();

    var attempts = MaxAttempts;

    FileSystemPath file;
    FileInfo fileInfo;

    while (true)
    {
      file = dir / generateUniquePair();
      try
      {
        fileInfo = new FileInfo(creator(file), file);
        break;
      }
      catch (Exception ex)
      {
        // Counts down once per failure; earlier failures are swallowed and a new name is tried.
        if (--attempts == 0)
        {
          // The Windows creator throws an IOException wrapping a Win32Exception; that message is
          // appended when present, otherwise only the path is reported.
          var win32 = ex.InnerException as Win32Exception;
          // ReSharper disable once ConstantConditionalAccessQualifier
          var msg = win32?.Message;
          throw new ApplicationException(
            msg != null
              ? string.Format("Failed to create core file {0}. {1}", file.QuoteIfNeeded(), msg)
              : string.Format("Failed to create core file {0}.", file.QuoteIfNeeded()), ex);
        }
      }
    }

    return fileInfo;
  }
}
