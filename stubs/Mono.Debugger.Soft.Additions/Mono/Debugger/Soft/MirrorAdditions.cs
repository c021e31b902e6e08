// Addition to the soft debugger client library's Mirror: the object id that Debian's build keeps internal.
using System.Reflection;

namespace Mono.Debugger.Soft
{
  public static class MirrorAdditions
  {
    private static readonly FieldInfo ourIdField = typeof(Mirror).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic);

    extension(Mirror mirror)
    {
      /// <summary>The id the runtime gave this object on the wire.</summary>
      public long Id => (long) ourIdField.GetValue(mirror);
    }
  }
}
