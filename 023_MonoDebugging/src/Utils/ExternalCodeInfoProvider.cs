using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Client;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Tells user code from external code for one engine's frames and types: what the engine marks as just-my-code is user
  /// code; otherwise the custom providers, the highest priority first, decide by the assembly, and external code is the default.
  /// </summary>
  public abstract class ExternalCodeInfoProvider<TFrame, TType>
  {
    private readonly ICustomExternalCodeInfoProvider[] myProviders;
    private readonly ILogger myLogger;

    protected ExternalCodeInfoProvider(IEnumerable<ICustomExternalCodeInfoProvider> providers, ILogger logger)
    {
      myProviders = providers.OrderByDescending(provider => provider.Priority).ToArray();
      myLogger = logger;
    }

    public ExternalCodeInfo GetFrameInfo(TFrame frame) => IsJustMyCode(frame) ? ExternalCodeInfo.UserCode : GetExternalCodeInfoUsingAssembly(GetAssemblyInfo(frame));

    public ExternalCodeInfo GetTypeInfo(TType type) => IsJustMyCode(type) ? ExternalCodeInfo.UserCode : GetExternalCodeInfoUsingAssembly(GetAssemblyInfo(type));

    protected abstract bool IsJustMyCode(TFrame frame);

    protected abstract AssemblyNameInfo GetAssemblyInfo(TFrame frame);

    protected abstract bool IsJustMyCode(TType type);

    protected abstract AssemblyNameInfo GetAssemblyInfo(TType type);

    /// <summary>What the providers, by priority, say of the assembly; external code when none is sure.</summary>
    public ExternalCodeInfo GetExternalCodeInfoUsingAssembly(AssemblyNameInfo assembly)
    {
      if (assembly == null) return ExternalCodeInfo.ExternalCode;
      foreach (var provider in myProviders)
      {
        try
        {
          var info = provider.GetExternalCodeInfo(assembly);
          if (info != ExternalCodeInfo.Unsure) return info;
        }
        catch (Exception e)
        {
          // A third party's provider that fails leaves the decision to the others.
          myLogger.Error(e);
        }
      }
      return ExternalCodeInfo.ExternalCode;
    }
  }
}
