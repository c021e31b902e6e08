using System;
using System.Collections.Generic;

namespace Mono.Debugging.Win32.Enc
{
  /// <summary>
  /// The active statements of edited methods, by module version id and method token: for an old IL offset and the
  /// method's new version, the offset the frame moves to once the runtime offers the remap.
  /// </summary>
  public class ActiveStatementsRemappingManager
  {
    private readonly Dictionary<(Guid Mvid, uint Token), Dictionary<(int OldIlOffset, int Version), RemappingData>> myMethods =
      new Dictionary<(Guid, uint), Dictionary<(int, int), RemappingData>>();

    public bool ContainsKey(Guid mvid, uint methodToken)
    {
      lock (myMethods)
        return myMethods.ContainsKey((mvid, methodToken));
    }

    public void Set(Guid mvid, uint methodToken, int oldIlOffset, int version, RemappingData data)
    {
      lock (myMethods)
      {
        if (!myMethods.TryGetValue((mvid, methodToken), out var statements))
          myMethods[(mvid, methodToken)] = statements = new Dictionary<(int, int), RemappingData>();
        statements[(oldIlOffset, version)] = data;
      }
    }

    public bool TryGetNewRemappingData(Guid mvid, uint methodToken, int oldIlOffset, int version, out RemappingData data)
    {
      lock (myMethods)
      {
        data = default;
        return myMethods.TryGetValue((mvid, methodToken), out var statements) && statements.TryGetValue((oldIlOffset, version), out data);
      }
    }

    /// <summary>Marks a remapped leaf statement as no longer the leaf; false if it is not known.</summary>
    public bool TrySetIsNonLeaf(Guid mvid, uint methodToken, int oldIlOffset, int version)
    {
      if (!TryGetNewRemappingData(mvid, methodToken, oldIlOffset, version, out var data))
        return false;
      Set(mvid, methodToken, oldIlOffset, version, new RemappingData(data.NewIlOffset, false));
      return true;
    }
  }
}
