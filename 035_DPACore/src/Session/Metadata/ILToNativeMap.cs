/*
 * Maps a native code offset to IL offsets through two arrays indexed in parallel.
 */
namespace DPA.Core.Session.Metadata
{
  public readonly record struct ILToNativeMap(int[] IlOffsets, int[] NativeOffsets)
  {
    public bool TryGetIlOffset(int nativeOffset, out int ilOffset, out int? ilNextOffset, out bool accurateNext)
    {
      accurateNext = false;
      ilOffset = 0;
      ilNextOffset = null;
      if (IlOffsets == null || NativeOffsets == null || NativeOffsets.Length == 0)
        return false;

      // Picks the last entry strictly below the target, and then the first entry at or past it.
      // Example: with native [0,10,20] and IL [0,3,7], target 20 gives IL 3, next 7, exact.
      var instructionOffset = 0;
      int i;
      for (i = 1; i < NativeOffsets.Length; i++)
        if (nativeOffset > NativeOffsets[i] && NativeOffsets[instructionOffset] < NativeOffsets[i] && IlOffsets[i] >= 0)
          instructionOffset = i;
      ilOffset = IlOffsets[instructionOffset];

      for (i = instructionOffset; i < NativeOffsets.Length; i++)
        if (nativeOffset <= NativeOffsets[i] && IlOffsets[i] >= 0)
        {
          ilNextOffset = IlOffsets[i];
          accurateNext = NativeOffsets[i] == nativeOffset;
          break;
        }

      return true;
    }
  }
}
