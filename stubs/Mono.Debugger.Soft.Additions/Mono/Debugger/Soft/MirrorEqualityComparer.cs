// Addition to the soft debugger client library: compares mirrors by the runtime object they stand for.
using System.Collections.Generic;

namespace Mono.Debugger.Soft
{
  public class MirrorEqualityComparer<T> : IEqualityComparer<T> where T : Mirror
  {
    public static readonly MirrorEqualityComparer<T> Instance = new MirrorEqualityComparer<T>();

    public bool Equals(T x, T y) => ReferenceEquals(x, y) || x != null && y != null && x.VirtualMachine == y.VirtualMachine && x.Id == y.Id;

    public int GetHashCode(T obj) => obj.Id.GetHashCode();
  }
}
