/*
 * Holds the data for one hot-reload session: an id, a port, a host address string, and the entry
 * points and assembly names involved. EntryPoint identifies one method by its type name, method
 * name and parameter strings, and can be deconstructed into those three parts.
 */
using System.Collections.Generic;
using JetBrains.Util;

namespace Mono.Debugging.HotReload
{
  public struct EntryPoint
  {
    public string TypeName { get; }
    public string MethodName { get; }
    public IReadOnlyList<string> Parameters { get; }

    public EntryPoint(string typeName, string methodName, IReadOnlyList<string> parameters)
    {
      TypeName = typeName;
      MethodName = methodName;
      Parameters = parameters;
    }

    public void Deconstruct(out string typeName, out string methodName, out IReadOnlyList<string> parameters)
    {
      typeName = TypeName;
      methodName = MethodName;
      parameters = Parameters;
    }

    /// <summary>
    /// For type "A.B", method "Run" and parameters "int" and "string", this yields "A.B.Run(int,
    /// string)".
    /// </summary>
    public override string ToString() => TypeName + "." + MethodName + "(" + Parameters.Join(", ") + ")";
  }

  public class HotReloadInfo
  {
    public int Id { get; }
    public int Port { get; }
    public string HostAddresses { get; }
    public List<EntryPoint> EntryPoints { get; }
    public List<string> Assemblies { get; }

    public HotReloadInfo(int id, int port, string hostAddresses, List<EntryPoint> entryPoints, List<string> assemblies)
    {
      Id = id;
      HostAddresses = hostAddresses;
      Port = port;
      EntryPoints = entryPoints;
      Assemblies = assemblies;
    }
  }
}
