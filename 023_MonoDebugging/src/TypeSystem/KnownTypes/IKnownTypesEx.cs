using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.TypeSystem.KnownTypes
{
  public static class IKnownTypesEx
  {
    /// <summary>The known types of the frame's application domain.</summary>
    public static IDomainKnownTypes<TValue> ForFrame<TValue>(this IKnownTypes<TValue> knownTypes, IStackFrame frame) where TValue : class =>
      knownTypes.ForDomain(frame.GetAppDomainId());
  }
}
