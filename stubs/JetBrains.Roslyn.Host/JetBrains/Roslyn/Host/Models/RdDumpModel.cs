// Stands in for the worker's diagnostic dumps of its project model and documents.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

public class RdDumpModel : RdReflectionBindableBase
{
  public RdCall<Unit, string> DumpProjectModel { get; }

  public RdCall<List<string>, string> DumpDocuments { get; }
}
