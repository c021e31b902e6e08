// Stand-in for the host metadata reader's method definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataMethod : IMetadataTypeMember
  {
    IMetadataParameter[] Parameters { get; }
    IMetadataReturnValue ReturnValue { get; }
    System.Reflection.MethodAttributes Attributes { get; }
    IMetadataTypeParameter[] TypeParameters { get; }
    /// <summary>The interface methods this method implements explicitly (its MethodImpl rows).</summary>
    System.Collections.Generic.IList<MethodSpecification> ImplementedMethods { get; }
#if NETCOREAPP
    bool IsStatic => (Attributes & System.Reflection.MethodAttributes.Static) != 0;
    bool IsVirtual => (Attributes & System.Reflection.MethodAttributes.Virtual) != 0;
    bool IsAbstract => (Attributes & System.Reflection.MethodAttributes.Abstract) != 0;
    bool IsClassConstructor() => IsStatic && Name == ".cctor";
    /// <summary>Where the body starts in the image; 0 for a method without one.</summary>
    uint CodeRva => 0;
    /// <summary>A method whose body is outside the image (platform invoke).</summary>
    bool IsExtern => (Attributes & System.Reflection.MethodAttributes.PinvokeImpl) != 0;
    bool IsExtensionMethod() => IsStatic && HasCustomAttribute("System.Runtime.CompilerServices.ExtensionAttribute");
    MethodSignature Signature => new MethodSignature(Parameters.Length, ReturnValue?.Type);
#endif
  }
}
