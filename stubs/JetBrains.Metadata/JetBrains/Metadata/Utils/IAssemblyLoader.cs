// Stand-in for the platform's assembly loader contract: loads an assembly by its display name, or null.
using System.Reflection;

namespace JetBrains.Metadata.Utils
{
  public interface IAssemblyLoader
  {
    Assembly GetAssemblyByName(string fullAssemblyName);
  }
}
