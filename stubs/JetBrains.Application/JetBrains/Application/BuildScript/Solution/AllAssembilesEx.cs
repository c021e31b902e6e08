// Stands in for the host build script's lookup of the subplatform a class is built in.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Diagnostics;

namespace JetBrains.Application.BuildScript.Solution;

public static class AllAssembilesEx
{
  public static Subplatform? TryFindSubplatformByClass(Type type, IEnumerable<Subplatform> subplatforms, OnError onError)
  {
    var assemblyName = type.Assembly.GetName().Name;
    var found = subplatforms.FirstOrDefault(s => s.AssemblyNames.Contains(assemblyName));
    if (found == null) onError.Report($"No subplatform builds {type.FullName}.");
    return found;
  }
}
