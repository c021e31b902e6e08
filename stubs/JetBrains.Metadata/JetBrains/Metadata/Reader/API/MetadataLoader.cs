// Stand-in for the host metadata reader's loader: opens assembly files and reads their metadata without loading them to run.
using System;
using System.IO;
using System.Reflection.PortableExecutable;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using MetadataAssembly = JetBrains.Metadata.Reader.Impl.MetadataAssembly;

namespace JetBrains.Metadata.Reader.API
{
  public sealed class MetadataLoader : IDisposable
  {
    /// <summary>The folders where references are looked for; this stand-in reads each file alone.</summary>
    public MetadataLoader(VirtualFileSystemPath[] searchPaths)
    {
    }

    /// <summary>References would be found through the resolver; this stand-in reads each assembly alone.</summary>
    public MetadataLoader(JetBrains.Metadata.Reader.Impl.MetadataProvider provider, IAssemblyResolver resolver)
    {
    }

    /// <summary>As the overload below; a failure to read throws whatever <paramref name="raiseExceptions"/> says, as this stand-in reads nothing more.</summary>
    public IMetadataAssembly LoadAssemblyModule(IAssemblyLocation location, JetBrains.Metadata.Access.IMetadataAccess metadataAccess,
      JetBrains.Metadata.Access.MetadataToken moduleToken, Func<AssemblyNameInfo, bool> resolveReference, bool raiseExceptions) =>
      LoadAssemblyModule(location, metadataAccess, moduleToken, resolveReference);

    public void RemoveAssemblyById(Guid id)
    {
      lock (myLoaded)
        myLoaded.RemoveAll(assembly => assembly.Id == id);
    }

    /// <summary>As <see cref="TryLoadFrom(VirtualFileSystemPath, Func{AssemblyNameInfo, bool})"/> from any location; null when it holds no .NET assembly.</summary>
    public IMetadataAssembly TryLoadFrom(IAssemblyLocation location, Func<AssemblyNameInfo, bool> resolveReference, bool loadReferences)
    {
      if (location is AssemblyLocation file)
        return TryLoadFrom(file.Path, resolveReference, loadReferences, null);
      return Load(location, resolveReference);
    }

    private IMetadataAssembly Load(IAssemblyLocation location, Func<AssemblyNameInfo, bool> resolveReference)
    {
      using var pe = new PEReader(location.OpenForReading());
      if (!pe.HasMetadata) return null;
      return LoadAssemblyModule(location, ILReaderMetadataAccess.FromBytes(System.Linq.ImmutableArrayExtensions.ToArray(pe.GetMetadata().GetContent())), 1, resolveReference);
    }

    /// <summary>Reads the assembly's metadata; null when the file is no .NET assembly.
    /// <paramref name="resolveReference"/> is asked before a reference is loaded; this stand-in loads none.</summary>
    public IMetadataAssembly TryLoadFrom(VirtualFileSystemPath path, Func<AssemblyNameInfo, bool> resolveReference) =>
      Load(new AssemblyLocation(path), resolveReference);

    private readonly System.Collections.Generic.List<MetadataAssembly> myLoaded = new();

    /// <summary>Reads a module whose metadata is already at hand (an image made in memory); <paramref name="location"/> gives its bodies.
    /// <paramref name="resolveReference"/> is asked before a reference is loaded; this stand-in loads none.</summary>
    public IMetadataAssembly LoadAssemblyModule(IAssemblyLocation location, JetBrains.Metadata.Access.IMetadataAccess metadataAccess,
      JetBrains.Metadata.Access.MetadataToken moduleToken, Func<AssemblyNameInfo, bool> resolveReference)
    {
      var assembly = new MetadataAssembly(metadataAccess, location) { Loader = this };
      lock (myLoaded)
        myLoaded.Add(assembly);
      return assembly;
    }

    /// <summary>The read assembly of this simple name; null when none is.</summary>
    internal MetadataAssembly FindLoaded(string name)
    {
      lock (myLoaded)
        return myLoaded.Find(assembly => assembly.MetadataAccess.Reader.IsAssembly && assembly.AssemblyName.Name == name);
    }

    /// <summary>The definition of a primitive type (System.Int32 for I4, ...) in the loaded assembly that defines it: the core library.</summary>
    public IMetadataTypeInfo GetWellKnownType(ElementType type)
    {
      var name = "System." + type switch
      {
        ElementType.Void => "Void", ElementType.Boolean => "Boolean", ElementType.Char => "Char",
        ElementType.I1 => "SByte", ElementType.U1 => "Byte", ElementType.I2 => "Int16", ElementType.U2 => "UInt16",
        ElementType.I4 => "Int32", ElementType.U4 => "UInt32", ElementType.I8 => "Int64", ElementType.U8 => "UInt64",
        ElementType.R4 => "Single", ElementType.R8 => "Double", ElementType.String => "String",
        ElementType.I => "IntPtr", ElementType.U => "UIntPtr", ElementType.Object => "Object",
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
      };
      lock (myLoaded)
        foreach (var assembly in myLoaded)
          if (assembly.TryGetTypeInfo(name) is { } info)
            return info;
      return null;
    }

    public IMetadataAssembly TryLoadFrom(VirtualFileSystemPath path) => TryLoadFrom(path, _ => false);

    /// <summary>As above; null also when the file is missing or unreadable.</summary>
    public IMetadataAssembly TryLoadFrom(VirtualFileSystemPath path, Func<AssemblyNameInfo, bool> resolveReference, bool loadReferences, object? context)
    {
      try
      {
        return TryLoadFrom(path, resolveReference);
      }
      catch (Exception e) when (e is IOException || e is BadImageFormatException || e is UnauthorizedAccessException)
      {
        return null;
      }
    }

    public void Dispose()
    {
    }
  }
}
