/*
 * Routes a Razor file path through the registered resolvers and returns the first full path any of
 * them produces. Non-Razor paths get null at once without consulting any resolver. Otherwise
 * resolvers are asked in the order AddResolver added them, and null is returned with a warning
 * when none answers.
 */
using System;
using JetBrains.Collections.Synchronized;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Win32.Utils;
using JetBrains.Diagnostics;

namespace Mono.Debugging.Win32.RazorPathResolution
{
  public class CompositeRazorFilePathResolver : IRazorFilePathResolver
  {
    private readonly ILogger myLogger = Logger.GetLogger<CompositeRazorFilePathResolver>();

    private readonly SynchronizedList<IRazorFilePathResolver> myPathResolvers;

    public CompositeRazorFilePathResolver()
    {
      myPathResolvers = new SynchronizedList<IRazorFilePathResolver>();
    }

    public string ResolveFileFullPath(string path)
    {
      if (!RazorPathResolverUtil.IsRazorFile(path))
        return null;

      using (myLogger.Trace().StopwatchCookie($"Resolve FullPath for {path} started"))
      {
        foreach (var resolver in myPathResolvers)
        {
          // A throwing resolver is logged and skipped, so one faulty resolver cannot stop later
          // ones from being tried.
          try
          {
            var result = resolver.ResolveFileFullPath(path);
            if (result == null) continue;
            myLogger.Verbose($"{path} resolved to {result} successfully");
            return result;
          }
          catch (Exception e)
          {
            myLogger.Error(e, $"Failed to resolve FullPath for {path}");
          }
        }
      }

      myLogger.Warn($"Could not resolve FullPath for {path}");
      return null;
    }

    public void AddResolver(IRazorFilePathResolver resolver)
    {
      myPathResolvers.Add(resolver);
    }

    public void RemoveResolver(IRazorFilePathResolver resolver)
    {
      myPathResolvers.Remove(resolver);
    }
  }
}
