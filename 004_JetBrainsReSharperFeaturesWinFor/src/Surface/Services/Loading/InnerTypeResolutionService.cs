/*
 * Adapts the designer's ITypeResolutionService calls onto a shared JetTypeResolutionService and
 * its loader. Assembly requests go through the loader's SafeGetAssemblyByName. Type requests run
 * inside HandleResolutionExceptions, which publishes bad-image failures to a shared exception
 * property before choosing to rethrow or return null. The constructor pushes the supplied
 * type-to-assembly entries into the shared service before any lookup can run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading
{
  public class InnerTypeResolutionService : System.ComponentModel.Design.ITypeResolutionService
  {
    [NotNull]
    private readonly JetTypeResolutionService myCommonTypeResolutionService;

    /// <summary>
    /// Observable slot that receives errors shown to the user during type resolution.
    /// </summary>
    [NotNull]
    private readonly IViewableProperty<ExternalException> myCoreException;

    public InnerTypeResolutionService([NotNull] JetTypeResolutionService commonTypeResolutionService, [NotNull] IEnumerable<string> typeToAssemblyCache, [NotNull] IViewableProperty<ExternalException> coreException)
    {
      myCommonTypeResolutionService = commonTypeResolutionService;
      myCoreException = coreException;
      commonTypeResolutionService.UpdateTypeToAssemblyCache(typeToAssemblyCache);
    }

    public Assembly GetAssembly(AssemblyName name)
    {
      return GetAssembly(name, false);
    }

    public Assembly GetAssembly(AssemblyName name, bool throwOnError)
    {
      var assembly = myCommonTypeResolutionService.Loader.SafeGetAssemblyByName(name.FullName);
      if (assembly != null)
        return assembly;
      // A missing assembly becomes a TypeLoadException only when the caller asks for it.
      if (throwOnError)
        throw new TypeLoadException($"Failed to load assembly {name}");
      return null;
    }

    public System.Type GetType(string name)
    {
      // Here and in the next overload the inner lookup is told not to throw. Only the
      // three-argument overload forwards throwOnError, and it does not pass ignoreCase on.
      return HandleResolutionExceptions(() => myCommonTypeResolutionService.GetType(name, false), false);
    }

    public System.Type GetType(string name, bool throwOnError)
    {
      return HandleResolutionExceptions(() => myCommonTypeResolutionService.GetType(name, false), throwOnError);
    }

    public System.Type GetType(string name, bool throwOnError, bool ignoreCase)
    {
      return HandleResolutionExceptions(() => myCommonTypeResolutionService.GetType(name, throwOnError), throwOnError);
    }

    public void ReferenceAssembly(AssemblyName name)
    {
      myCommonTypeResolutionService.ReferenceAssembly(name);
    }

    public string GetPathOfAssembly(AssemblyName name)
    {
      return myCommonTypeResolutionService.GetPathOfAssembly(name);
    }

    private System.Type HandleResolutionExceptions(Func<System.Type> action, bool throwOnError)
    {
      try
      {
        return action();
      }
      catch (Exception e)
      {
        // A BadImageFormatException is published as a banner under a code such as
        // "Core3BadImageFormatException". Other exceptions are only rethrown or turned into null.
        if (e is BadImageFormatException)
        {
          myCoreException.Value = new ExternalException("Core3" + e.GetType().Name, e.Message, ExceptionPresentation.BANNER);
        }
        // The bare throw keeps the original stack trace. Otherwise callers get null, just as for
        // an unknown type.
        if (throwOnError)
          throw;
        return null;
      }
    }
  }
}
