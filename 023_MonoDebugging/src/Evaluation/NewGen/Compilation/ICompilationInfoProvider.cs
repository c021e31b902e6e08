using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Backend;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
	public interface ICompilationInfoProvider
	{
		/// <summary>
		/// Null when no compile information is known for the frame.
		/// </summary>
		[CanBeNull]
		MethodInfoForCompilation GetFrameInfo(IStackFrame frame, IValueFetchOptions evaluationOptions);

		/// <summary>
		/// Null when no compile information is known for the type.
		/// </summary>
		[CanBeNull]
		TypeInfoForCompilation GetTypeInfo(IStackFrame frame, IMetadataTypeLite type);
	}

	public interface IImportedNamespacesProvider
	{
		IReadOnlyCollection<string> GetImports(IStackFrame frame, IEvaluationOptions options);
	}

	public interface IRoslynReferencesProvider
	{
		bool HasReferences(IStackFrame frame);

		/// <summary>
		/// Each reference is passed to Roslyn when compiling in this frame.
		/// </summary>
		IReadOnlyCollection<MetadataReferenceForRoslyn> GetReferences(IStackFrame frame);

		/// <summary>
		/// Special view of References, which handles collision in reference names - the ones, that refer to different
		/// system assemblies and targeted in different AppDomains.
		///
		/// Will assume, that this collision may occur if one is
		/// 1) SystemDomain assembly
		/// 2) CoreLib (aka mscorlib)
		///
		/// System.Console.WriteLine(typeof(object).AssemblyQualifiedName) -> mscorlib... in desktop CLR, in .NET Core - System.Runtime... (also, CoreLib is not a mscorlib type).
		/// </summary>
		IReadOnlyCollection<MetadataReferenceForRoslyn> GetStaticReferences(IStackFrame frame, out MetadataReferenceForRoslyn currentAssembly);
	}

	// Assumption that this contains only valid for roslyn identifiers, so there is no need to quote the string - it will work.
	public enum RoslynSpecifiers
	{
		ac = 0,
		d = 1,
		dynamic = 2,
		h = 3,
		nq = 4,
		nse = 5,
		hidden = 6,
		raw = 7,
		results = 8,
	}
}
