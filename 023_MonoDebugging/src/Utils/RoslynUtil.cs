/*
 * Warms up Roslyn by compiling and emitting a small C# program, and checks whether metadata
 * references can be read. WarmUpRoslyn runs its work inside the logger's CatchWarn and DoActivity
 * calls instead of returning anything to the caller. The two validity checks turn a
 * BadImageFormatException into false.
 */
using System;
using System.IO;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Mono.Debugging.Utils
{
  // Methods allow startup roslyn faster.
  // We must use Roslyn before debug symbols loading.
  // Because Roslyn needs own symbols resolver
  public static class RoslynUtil
  {
    public static void WarmUpRoslyn(ILogger logger)
      => logger.CatchWarn(() =>
        logger.DoActivity(nameof(WarmUpRoslyn), null, () =>
        {
          // The snippet uses a lambda and a LINQ call, so parsing, binding, lambda lowering and
          // code generation are all exercised. It is compiled only and never run.
          var code = @"
using System;
using System.Linq;
public class Lambda
{
	public static void Main()
	{
		default(int[]).Select(x=>-x);	
	}
}";
          var parsedSyntaxTree = CSharpSyntaxTree.ParseText(code);
          // Both metadata objects are disposed when the lambda ends, after emit has finished with
          // them.
          using var systemCorlibReference = AssemblyMetadata.CreateFromFile(typeof(object).Assembly.GetPath().FullPath);
          using var linqReference = AssemblyMetadata.CreateFromFile(typeof(Enumerable).Assembly.GetPath().FullPath);
          var compilation = CSharpCompilation.Create(
            "WarmUp",
            new[] {parsedSyntaxTree},
            new PortableExecutableReference[]
            {
              systemCorlibReference.GetReference(),
              linqReference.GetReference()
            });
          // The diagnostics and emitted bytes are not used further; these calls matter only for
          // the compiler work they trigger.
          var diagnostics = compilation.GetDiagnostics();
          using var stream = new MemoryStream();
          var results = compilation
            .Emit(stream)
            .Diagnostics
            .Select(x => x.GetMessage())
            .ToArray();
        }));

    public static bool IsValidReference(this PortableExecutableReference reference)
    {
      // This is fetched outside the try, so a BadImageFormatException thrown here is not turned
      // into false.
      var metadata = reference.GetMetadataNoCopy();

      try
      {
        switch (metadata)
        {
          case AssemblyMetadata assemblyMeta:
            return assemblyMeta.IsValidAssembly();
          case ModuleMetadata moduleMetadata:
            // A module counts as valid only if its name is non-null. Any other kind of metadata is
            // accepted as is.
            return moduleMetadata.Name != null;
          default:
            return true;
        }
      }
      catch (BadImageFormatException)
      {
        return false;
      }
    }

    public static bool IsValidAssemblyMetadata(this AssemblyMetadata metadata)
    {
      try
      {
        return metadata.IsValidAssembly();
      }
      catch (BadImageFormatException)
      {
        return false;
      }
    }
  }
}
