namespace Mono.Debugging.TypeSystem.KnownTypes
{
  /// <summary>
  /// The known types of one application domain.
  /// </summary>
  public interface IDomainKnownTypes<TValue> where TValue : class
  {
    IKnownTypes<TValue> KnownTypes { get; }

    ulong AppDomainId { get; }
  }
}
