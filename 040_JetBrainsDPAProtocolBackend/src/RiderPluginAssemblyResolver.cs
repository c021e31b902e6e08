/*
 * Resolves assemblies from extra directories listed in an environment variable. The static
 * constructor reads the list once. Resolve then tries each directory in order and loads the first
 * matching DLL. If no directory has the file, it reports the failure on stderr and returns null,
 * so the runtime's normal load failure follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace JetBrains.DPA.Protocol.Backend
{
  public static class RiderPluginAssemblyResolver
  {
    public const string ADDITIONAL_PROBING_PATHS_ENV_VAR = "RIDER_PLUGIN_ADDITIONAL_PROBING_PATHS";

    private static readonly List<string> ourAdditionalProbingPaths = new();

    static RiderPluginAssemblyResolver()
    {
      var probingPathsValue = Environment.GetEnvironmentVariable(ADDITIONAL_PROBING_PATHS_ENV_VAR);
      // An unset or blank variable leaves the list empty, so Resolve always returns null.
      if (string.IsNullOrWhiteSpace(probingPathsValue))
        return;

      foreach (var probingDir in probingPathsValue.Split(';'))
      {
        // Empty segments, such as one from a trailing ';', are skipped. Whitespace-only segments
        // are kept.
        if (string.IsNullOrEmpty(probingDir)) continue;
        ourAdditionalProbingPaths.Add(probingDir);
      }
    }

    public static Assembly Resolve(object sender, ResolveEventArgs eventArgs)
    {
      foreach (var probingPath in ourAdditionalProbingPaths)
      {
        var filePath = Path.Combine(probingPath, new AssemblyName(eventArgs.Name).Name + ".dll");
        if (File.Exists(filePath))
        {
          try
          {
            return Assembly.LoadFrom(filePath);
          }
          catch (Exception e)
          {
            // A load error is rethrown with the assembly name and path rather than falling through
            // to the next directory.
            throw new Exception("Failed to load assembly '" + eventArgs.Name + "' from path: " + filePath, e);
          }
        }
      }

      Console.Error.WriteLine($"Failed to resolve assembly by name '{eventArgs.Name}'" +
                              $" requesting assembly: '{eventArgs.RequestingAssembly?.FullName}'" +
                              $" in probing paths: {string.Join(",", ourAdditionalProbingPaths)}");
      return null;
    }
  }
}
