// Stands in for the profiler libraries' PDB lookup: the PDB beside the module, else the one its debug directory names.
using System.IO;
using System.Linq;
using System.Reflection.PortableExecutable;
using JetBrains.Util;

namespace JetBrains.Common.Util.Metadata.PdbReader
{
  public static class PdbHelper
  {
    public static FileSystemPath TryGetPdbFilePath(FileSystemPath moduleIlPath)
    {
      var beside = FileSystemPath.Parse(Path.ChangeExtension(moduleIlPath.FullPath, ".pdb"));
      if (beside.ExistsFile)
        return beside;
      try
      {
        using var pe = new PEReader(File.OpenRead(moduleIlPath.FullPath));
        var codeView = pe.ReadDebugDirectory().FirstOrDefault(entry => entry.Type == DebugDirectoryEntryType.CodeView);
        var named = codeView.DataSize == 0 ? FileSystemPath.Empty : FileSystemPath.TryParse(pe.ReadCodeViewDebugDirectoryData(codeView).Path);
        return named.ExistsFile ? named : FileSystemPath.Empty;
      }
      catch (System.Exception e) when (e is IOException or System.BadImageFormatException)
      {
        return FileSystemPath.Empty;
      }
    }
  }
}
