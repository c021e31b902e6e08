namespace Mono.Debugging.TypeSystem.KnownTypes
{
  /// <summary>
  /// The known types of one application domain.
  /// </summary>
  public interface IDomainKnownTypes<TValue> where TValue : class
  {
    IKnownTypes<TValue> KnownTypes { get; }

    ulong AppDomainId { get; }

    Predefined.SystemObjectType<TValue> Object { get; }

    Predefined.SystemArrayType<TValue> Array { get; }

    Predefined.SystemLinqEnumerableType<TValue> Enumerable { get; }

    Predefined.SystemReflectionAssemblyType<TValue> Assembly { get; }

    Predefined.SystemTypeType<TValue> Type { get; }

    /// <summary>The domain's Task type; a result type (for Task`1) is not supported and throws.</summary>
    Predefined.SystemThreadingTasksTaskType<TValue> GetTaskType([JetBrains.Annotations.CanBeNull] IReifiedType<TValue> resultType);
  }
}
