/*
 * Finds the full name of the type that declares a method, given the method's token, by reading the
 * assembly's ECMA-335 metadata with System.Reflection.Metadata. A nested type's name is built by
 * walking out through its declaring types.
 */
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

namespace Mono.Debugging.Utils
{
  public static class MetadataUtil
  {
    /// <summary>The full name (nested types after '+') of the type that declares the method; null when the file or method isn't there.</summary>
    public static string GetOwningClassFullName(uint methodToken, JetBrains.Util.FileSystemPath assemblyPath)
    {
      if (assemblyPath == null || !File.Exists(assemblyPath.FullPath))
        return null;
      // The reader owns the opened file stream and disposes of it, so the file is closed when the
      // method returns.
      using var pe = new PEReader(File.OpenRead(assemblyPath.FullPath));
      var reader = pe.GetMetadataReader();
      var handle = MetadataTokens.EntityHandle((int) methodToken);
      // A token from another table, or a row past the end of the method table, gives null instead
      // of an exception. For example, 0x06000010 is row 16, so it gives null when there are 15
      // methods.
      if (handle.Kind != HandleKind.MethodDefinition || MetadataTokens.GetRowNumber(handle) > reader.MethodDefinitions.Count)
        return null;
      return FullName(reader, reader.GetMethodDefinition((MethodDefinitionHandle) handle).GetDeclaringType());
    }

    private static string FullName(MetadataReader reader, TypeDefinitionHandle handle)
    {
      var type = reader.GetTypeDefinition(handle);
      var name = reader.GetString(type.Name);
      var declaring = type.GetDeclaringType();
      // Nested types take no namespace of their own; only the outermost type's namespace prefixes
      // the chain, as in N.Outer+Inner.
      if (!declaring.IsNil)
        return FullName(reader, declaring) + "+" + name;
      var ns = reader.GetString(type.Namespace);
      return ns.Length == 0 ? name : ns + "." + name;
    }
  }
}
