using DPA.Core.Util;
using System.Collections.Generic;
using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// A method of a module. An async method's state machine method points at the method that
  /// declares it.
  /// </summary>
  public class Method
  {
    public Method(MethodId id, Module module, MethodNameParts methodNameParts, Method asyncDeclarationMethod)
    {
      Id = id;
      Module = module;
      NameParts = methodNameParts;
      AsyncDeclarationMethod = asyncDeclarationMethod;
    }

    public Method(Module module, MethodNameParts methodNameParts) : this(MethodId.Empty, module, methodNameParts, null)
    {
    }

    public MethodId Id { get; }
    public Module Module { get; }
    public MethodNameParts NameParts { get; }
    public Method AsyncDeclarationMethod { get; }

    /// <summary>
    /// The method the user wrote: the declaring method for an async state machine, else this one.
    /// </summary>
    public Method UserMethod => AsyncDeclarationMethod ?? this;

    public override bool Equals(object obj) =>
      obj is Method other && Equals(Module, other.Module) && Equals(NameParts, other.NameParts);

    public override int GetHashCode() => (Module?.GetHashCode() ?? 0).AddHash(NameParts?.GetHashCode() ?? 0);
    public override string ToString() => $"{NameParts} in {Module}";

    public static IEqualityComparer<Method> ByMethodIdComparer { get; } = new MethodIdComparer();

    private sealed class MethodIdComparer : IEqualityComparer<Method>
    {
      public bool Equals(Method x, Method y) => ReferenceEquals(x, y) || x != null && y != null && x.Id == y.Id;
      public int GetHashCode(Method obj) => obj.Id.GetHashCode();
    }
  }
}
