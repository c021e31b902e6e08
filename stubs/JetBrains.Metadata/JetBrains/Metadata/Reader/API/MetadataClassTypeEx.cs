// Stand-in for the host metadata reader's checks on a type reference.
namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataClassTypeEx
  {
    extension(IMetadataField metadataField)
    {
      public bool IsStatic => (metadataField.Attributes & System.Reflection.FieldAttributes.Static) != 0;
    }

    extension(IMetadataType type)
    {
      /// <summary>Whether the type stands for one that was found: a class type's definition comes from a loaded assembly.</summary>
      public bool IsResolved => type is not (null or Impl.NullType) && (type is not IMetadataClassType classType || classType.Type?.Assembly != null);
    }

    /// <summary>True if the type or a type enclosing it is compiler generated (by its attribute or its unspeakable name).</summary>
    public static bool IsHereditaryCompilerGenerated(this IMetadataClassType type)
    {
      for (var info = type?.Type; info != null; info = info.DeclaringType)
        if (info.Name.StartsWith("<") || info.HasCustomAttribute("System.Runtime.CompilerServices.CompilerGeneratedAttribute"))
          return true;
      return false;
    }

    /// <summary>The open definition of a class type: its type with no arguments.</summary>
    public static IMetadataClassType GetGenericTypeDefinition(this IMetadataClassType type) =>
      MetadataTypeFactory.CreateClassType(type.Type, System.Array.Empty<IMetadataType>());
  }
}
