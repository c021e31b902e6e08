/*
 * Wraps Win32 calls for copying a handle into another process and for marking an open file to be
 * deleted on close. It also builds random file names of the form jb.<pid>.<six base-36
 * characters>.mms.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using JetBrains.Annotations;
using JetBrains.Interop.WinApi;
using JetBrains.Util;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.Session.Impl
{
  public static class Handles
  {
    private const uint MaxAttempts = 16;
    private static readonly Random ourRandom = new Random();

    public static unsafe IntPtr? DuplicateHandle([NotNull] Process srcProcess, IntPtr srcHandle, [NotNull] Process dstProcess)
    {
      if(srcProcess == null)
        throw new ArgumentNullException("srcProcess");
      if(dstProcess == null)
        throw new ArgumentNullException("dstProcess");

      void* handlePtr;
      // Duplicates with the source handle's own access rights. The returned value is only
      // meaningful inside dstProcess.
      if(Kernel32Dll.DuplicateHandle(
        srcProcess.Handle.ToPointer(),
        srcHandle.ToPointer(),
        dstProcess.Handle.ToPointer(),
        &handlePtr,
        0,
        0,
        Constants.DUPLICATE.DUPLICATE_SAME_ACCESS) == 0)
      {
        // Built before HasExited is queried, because the parameterless Win32Exception captures the
        // last Win32 error. A later call could overwrite that error.
        var exc = new Win32Exception();
        // If the target has already exited, failure is reported as null instead of an exception.
        if(dstProcess.HasExited)
          return null;
        throw new InvalidOperationException("Can't duplicate handle", exc);
      }
      return new IntPtr(handlePtr);
    }

    public static unsafe void SetDeleteOnClose(SafeFileHandle handle, bool deleteFile)
    {
      // Silently does nothing on non-Windows platforms.
      if(!PlatformUtil.IsRunningUnderWindows)
        return;
      var info = new FILE_DISPOSITION_INFORMATION {DeleteFile = deleteFile};
      if(Kernel32Dll.SetFileInformationByHandle(handle.DangerousGetHandle().ToPointer(),
        Constants.FILE_INFO_BY_HANDLE_CLASS.FileDispositionInfo, &info,
        (uint)sizeof(FILE_DISPOSITION_INFORMATION)) == 0)
      {
        throw new System.IO.IOException("Can't set file disposition info", new Win32Exception());
      }
    }

    [NotNull]
    private static unsafe string GenerateRandomString()
    {
      uint xrand;
      // Random is not thread-safe, so the shared instance is only touched under its own lock.
      lock (ourRandom)
      {
        // 2176782335 is 36^6 − 1, so the value fits in exactly six base-36 digits.
        xrand = (uint)((ourRandom.NextDouble()*2176782335L));
      }
      var result = stackalloc char[6];
      int i = 6;
      // Fills digits from the right, least significant last. For example, xrand = 37 gives 37 % 36
      // = 1, then 1 % 36 = 1, then zeros, producing "000011".
      while (i-- > 0)
      {
        result[i] = "0123456789abcdefghijklmnopqrstuvwxyz"[(byte)(xrand % 36)];
        xrand /= 36;
      }
      return new string(result, 0, 6);
    }

    public static string GenerateFilename(int processId)
    {
      // The process id is cast to uint, so a negative id prints as its unsigned wraparound.
      return string.Format("jb.{0}.{1}.mms", (uint)processId, GenerateRandomString());
    }
  }
}
