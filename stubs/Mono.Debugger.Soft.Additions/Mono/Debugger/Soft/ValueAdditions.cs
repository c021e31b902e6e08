// Addition to the soft debugger client library's Value: the runtime type of any value, which Debian's build gives only to some kinds.
namespace Mono.Debugger.Soft
{
  public static class ValueAdditions
  {
    extension(Value value)
    {
      /// <summary>The value's runtime type; a primitive's is the runtime's type of its CLR value, a null's is System.Object.</summary>
      public TypeMirror Type => value switch
      {
        ObjectMirror obj => obj.Type,
        StructMirror structure => structure.Type,
        PointerValue pointer => pointer.Type,
        PrimitiveValue { Value: null } primitive => primitive.VirtualMachine.RootDomain.Corlib.GetType("System.Object"),
        PrimitiveValue primitive => primitive.VirtualMachine.RootDomain.GetCorrespondingType(primitive.Value.GetType()),
        _ => null
      };
    }
  }
}
