/*
 * Holds the known-type wrappers of one application domain. The constructor creates every wrapper
 * at once, passing this object as the wrapper's domain. Each wrapper resolves its debuggee type by
 * name only when first used, through the shared KnownTypes and the AppDomainId held here.
 */
using Mono.Debugging.TypeSystem.KnownTypes.Predefined;

namespace Mono.Debugging.TypeSystem.KnownTypes
{
  /// <summary>
  /// The known types of one application domain; each is looked up when first used.
  /// </summary>
  public class DomainKnownTypes<TValue> : IDomainKnownTypes<TValue> where TValue : class
  {
    public DomainKnownTypes(IKnownTypes<TValue> knownTypes, ulong appDomainId)
    {
      KnownTypes = knownTypes;
      AppDomainId = appDomainId;
      Object = new SystemObjectType<TValue>(this);
      Array = new SystemArrayType<TValue>(this);
      Enumerable = new SystemLinqEnumerableType<TValue>(this);
      Assembly = new SystemReflectionAssemblyType<TValue>(this);
      Type = new SystemTypeType<TValue>(this);
      myTaskType = new SystemThreadingTasksTaskType<TValue>(this);
    }

    public IKnownTypes<TValue> KnownTypes { get; }
    public ulong AppDomainId { get; }
    public SystemObjectType<TValue> Object { get; }
    public SystemArrayType<TValue> Array { get; }
    public SystemLinqEnumerableType<TValue> Enumerable { get; }
    public SystemReflectionAssemblyType<TValue> Assembly { get; }
    public SystemTypeType<TValue> Type { get; }

    private readonly SystemThreadingTasksTaskType<TValue> myTaskType;

    /// <summary>
    /// Only the non-generic Task wrapper, made once in the constructor, is handed out; any non-null
    /// result type throws NotSupportedException.
    /// </summary>
    public SystemThreadingTasksTaskType<TValue> GetTaskType(IReifiedType<TValue> resultType) =>
      resultType == null ? myTaskType : throw new System.NotSupportedException("Task`1 is not a known type");
  }
}
