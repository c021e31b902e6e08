/*
 * Checks that a DisposableObject that was disposed and then collected runs its release code only
 * once.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.WinForms.Utilities.Shared;

namespace Microsoft.Tests
{
  public class DisposableObjectTests
  {
    private sealed class Handle : DisposableObject
    {
      public static int Releases;
      /// <summary>
      /// Counts every call to Dispose(bool), whether it comes from Dispose or from a finalizer.
      /// </summary>
      protected override void Dispose(bool disposing) => Releases++;
    }

    /// <summary>
    /// Keeping this out of the test method means no local there still refers to the object, so the
    /// collection below can finalize it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void UseAndDispose() => new Handle().Dispose();

    [Fact]
    public void ADisposedObjectIsReleasedOnceEvenWhenCollected()
    {
      UseAndDispose();
      GC.Collect();
      GC.WaitForPendingFinalizers();

      // A second release from finalization would make this 2.
      Assert.Equal(1, Handle.Releases);
    }
  }
}
