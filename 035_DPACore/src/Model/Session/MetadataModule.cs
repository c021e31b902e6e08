using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Session.Metadata;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace DPA.Core.Model.Session
{
  /// <summary>
  /// A module the runtime loaded in a session: its image and PDB paths, its MVID (read from the image when not
  /// given; empty when the image can't be read), the methods loaded from it by token with their index in the
  /// session's method table, and its PDB, read when first asked for.
  /// </summary>
  public class MetadataModule
  {
    private readonly Lazy<Guid> myMvid;
    private readonly Lazy<IModulePdb> myModulePdb;

    public MetadataModule(FileSystemPath path, FileSystemPath managedPdbBuildPath, Guid? mvid,
      Dictionary<MetadataToken, int> methods, EngineType engine)
    {
      Path = path;
      ManagedPdbBuildPath = managedPdbBuildPath;
      Methods = methods ?? new Dictionary<MetadataToken, int>();
      Engine = engine;
      myMvid = new Lazy<Guid>(() => mvid ?? ReadMvid(path));
      myModulePdb = new Lazy<IModulePdb>(() => new ModulePdb(path, managedPdbBuildPath));
    }

    public FileSystemPath Path { get; }
    public FileSystemPath ManagedPdbBuildPath { get; }
    public Guid Mvid => myMvid.Value;
    public bool IsIlAvailable => Path.ExistsFile && Mvid != Guid.Empty;
    public Dictionary<MetadataToken, int> Methods { get; }
    public EngineType Engine { get; }
    public IModulePdb ModulePdb => myModulePdb.Value;

    private static Guid ReadMvid(FileSystemPath path)
    {
      if (!path.ExistsFile)
        return Guid.Empty;
      try
      {
        using var pe = new PEReader(File.OpenRead(path.FullPath));
        var reader = pe.GetMetadataReader();
        return reader.GetGuid(reader.GetModuleDefinition().Mvid);
      }
      catch (BadImageFormatException)
      {
        return Guid.Empty;
      }
    }

    public override string ToString() => Path.IsEmpty ? "<unknown module>" : Path.Name;
  }
}
