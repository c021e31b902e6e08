using System;
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32.Enc
{
  /// <summary>
  /// The edits (metadata and IL deltas) applied to an assembly, by module version id, in the order they were made; a
  /// module of that assembly that loads later gets them all, so it runs the edited code too.
  /// </summary>
  public class EncDeltaApplier
  {
    private readonly Dictionary<Guid, List<(byte[] Metadata, byte[] Il)>> myDeltas = new Dictionary<Guid, List<(byte[], byte[])>>();

    public void AddDelta(Guid mvid, byte[] metadata, byte[] il)
    {
      lock (myDeltas)
      {
        if (!myDeltas.TryGetValue(mvid, out var deltas))
          myDeltas[mvid] = deltas = new List<(byte[], byte[])>();
        deltas.Add((metadata, il));
      }
    }

    /// <summary>False, with the failure, when the runtime refused a delta; true when all applied or there were none.</summary>
    public bool ApplyDeltasIfNeeded(CorModuleInfo moduleInfo, out string failure)
    {
      failure = null;
      (byte[] Metadata, byte[] Il)[] deltas;
      lock (myDeltas)
      {
        if (!myDeltas.TryGetValue(moduleInfo.Mvid, out var list))
          return true;
        deltas = list.ToArray();
      }

      var module = moduleInfo.Module.QueryInterface<ICorDebugModule2>();
      for (var i = 0; i < deltas.Length; i++)
      {
        var hr = module.ApplyChanges((uint) deltas[i].Metadata.Length, deltas[i].Metadata, (uint) deltas[i].Il.Length, deltas[i].Il);
        if (hr < 0)
        {
          failure = $"Could not apply edit {i + 1} of {deltas.Length} to module {moduleInfo.Mvid}: 0x{hr:X8}";
          return false;
        }
      }
      return true;
    }
  }
}
