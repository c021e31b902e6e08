using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.Evaluation;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Evaluation.TypeResolution
{
  /// <summary>Resolves the type names of an evaluated expression at a frame.</summary>
  public abstract class EvaluatorTypeResolver
  {
    private readonly IMetadataTools<IMetadataType, IMetadataMethod> myTools;
    private readonly IRuntimeMetadataTools<IMetadataMethod> myRuntimeTools;
    private readonly IExternalTypeResolver myExternalResolver;
    protected readonly ILogger Logger;

    protected EvaluatorTypeResolver(IMetadataTools<IMetadataType, IMetadataMethod> tools,
      IRuntimeMetadataTools<IMetadataMethod> runtimeTools, IExternalTypeResolver externalResolver, ILogger logger)
    {
      myTools = tools;
      myRuntimeTools = runtimeTools;
      myExternalResolver = externalResolver;
      Logger = logger;
    }

    /// <summary>Whether the frame's type names go to the external resolver rather than to the metadata tools.</summary>
    protected abstract bool NeedUseExternalResolver([NotNull] IStackFrame stackFrame);

    /// <summary>
    /// The fully qualified name of the type the name stands for at the frame: the name itself, else the name in a
    /// namespace the frame imports, else in one of its core library's, as the frame's method can reach it; null when
    /// none is, or the frame runs no known method.
    /// </summary>
    [CanBeNull]
    public string ResolveTypeName([NotNull] IStackFrame stackFrame, [NotNull] string typeName)
    {
      if (NeedUseExternalResolver(stackFrame))
        return myExternalResolver.ResolveTypeName(stackFrame, typeName);

      var method = myRuntimeTools.GetCurrentMetadataMethod(stackFrame);
      if (method == null)
        return null;
      if (myTools.TypeIsAvailable(typeName, method))
        return typeName;
      return myRuntimeTools.GetAvailableImports(stackFrame).Select(import => import.TargetNamespace)
        .Concat(myRuntimeTools.GetNamespacesFromCorLib(stackFrame))
        .Where(ns => !string.IsNullOrEmpty(ns))
        .Select(ns => ns + "." + typeName)
        .FirstOrDefault(name => myTools.TypeIsAvailable(name, method));
    }
  }
}
