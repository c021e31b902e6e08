/*
 * Finds assemblies that the runtime cannot locate by probing extra directories listed in an
 * environment variable. The static constructor reads the list once, and Resolve, used as an
 * AssemblyResolve handler, tries each directory in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace JetBrains.Profilers.Launcher;

/// <summary>
/// Resolver for additional assemblies not included in the plugin package.
/// </summary>
public static class RiderPluginAssemblyResolver
{
  public const string ADDITIONAL_PROBING_PATHS_ENV_VAR = "RIDER_PLUGIN_ADDITIONAL_PROBING_PATHS";

  private static readonly List<string> ourAdditionalProbingPaths;

  static RiderPluginAssemblyResolver()
  {
    ourAdditionalProbingPaths = new List<string>();
    var additional = Environment.GetEnvironmentVariable(ADDITIONAL_PROBING_PATHS_ENV_VAR);
    if (string.IsNullOrWhiteSpace(additional))
      return;
    // Entries are separated by ';' and empty ones are dropped, so "a;;b" yields two paths; entries
    // made only of whitespace are kept.
    foreach (var path in additional.Split(';'))
    {
      if (!string.IsNullOrEmpty(path))
        ourAdditionalProbingPaths.Add(path);
    }
  }

  public static Assembly? Resolve(object? sender, ResolveEventArgs eventArgs)
  {
    foreach (var additionalPath in ourAdditionalProbingPaths)
    {
      var assemblyPath = Path.Combine(additionalPath, $"{new AssemblyName(eventArgs.Name).Name}.dll");
      if (File.Exists(assemblyPath))
      {
        try
        {
          return Assembly.LoadFrom(assemblyPath);
        }
        catch (Exception ex)
        {
          // A file that exists but fails to load ends the search with an exception instead of
          // trying later directories.
          throw new Exception($"Failed to load assembly '{eventArgs.Name}' from path: {assemblyPath}", ex);
        }
      }
    }

    // Returning null leaves the failure to the runtime after logging the probed paths.
    Console.Error.WriteLine($"Failed to resolve assembly by name '{eventArgs.Name}' requesting assembly: '{eventArgs.RequestingAssembly?.FullName}' in probing paths: {string.Join(",", ourAdditionalProbingPaths)}");
    return null;
  }
}
