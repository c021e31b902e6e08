/*
 * Keeps what a primitive or string role was built from, so that it can turn the same reference
 * into an object role. ToObject(bool) passes the stored options and type to the role factory, and
 * each subclass chooses boxed or not.
 */
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  /// <summary>What the engines' primitive and string roles share: the value they read, and their object view.</summary>
  public abstract class MutableToObjectValueRoleBase<TValue> : IMutableToObjectValueRole<TValue> where TValue : class
  {
    protected readonly IValueRoleFactory<TValue> RoleFactory;

    protected MutableToObjectValueRoleBase(IValueReference<TValue> valueReference, IReifiedType reifiedType,
      IValueFetchOptions creationOptions, IValueRoleFactory<TValue> roleFactory)
    {
      ValueReference = valueReference;
      // The reified type must in fact be an IReifiedType<TValue>, or ToObject(bool) throws on its
      // cast.
      ReifiedType = reifiedType;
      // These are the options the role was made with. They are reused for its object view.
      CreationOptions = creationOptions;
      RoleFactory = roleFactory;
    }

    public IReifiedType ReifiedType { get; }

    public IValueReference<TValue> ValueReference { get; }

    public IValueFetchOptions CreationOptions { get; }

    public abstract IObjectValueRole<TValue> ToObject();

    /// <summary>
    /// The object role wraps the same reference, so it reads the same debuggee value.
    /// </summary>
    protected IObjectValueRole<TValue> ToObject(bool boxed) =>
      RoleFactory.CreateObjectRole(ValueReference, (IReifiedType<TValue>) ReifiedType, CreationOptions, boxed);

    /// <summary>
    /// The untyped interface call is routed to the typed ToObject.
    /// </summary>
    IObjectValueRole IMutableToObjectValueRole.ToObject() => ToObject();
  }
}
