/*
 * Turns a native-image assembly name back into the plain one by removing ".ni" before the
 * extension, so "Foo.ni.dll" becomes "Foo.dll". Names without that suffix are returned unchanged.
 */
using System.IO;
using JetBrains.Util;

namespace Mono.Debugging.Utils
{
  public class NgenUtil
  {
    public static string GetOrdinaryAssemblyNameFromNGen(string ngenName)
    {
      var ext = Path.GetExtension(ngenName);
      if (ext == null)
        return ngenName;

      var ngenSuffix = ".ni" + ext;
      if (!ngenName.EndsWith(ngenSuffix))
        return ngenName;
      return ngenName.Substring(0, ngenName.Length - ngenSuffix.Length) + ext;
    }

    public static FileSystemPath GetOrdinaryAssemblyNameFromNGen(FileSystemPath ngenName)
    {
      var assemblyNameFromNGen = GetOrdinaryAssemblyNameFromNGen(ngenName.FullPath);
      return FileSystemPath.TryParse(assemblyNameFromNGen);
    }
  }
}
