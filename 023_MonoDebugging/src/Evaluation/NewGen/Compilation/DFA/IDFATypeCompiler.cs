/*
 * Compiles a class for data-flow analysis in two steps. PrepareClassDeclarationsForDFA builds type
 * representation info and returns static DFA information through an out parameter. CompileClass
 * then takes that representation info and the collected assemblies and returns the compiled bytes.
 * It also returns a symbol stream and a remapped current location as out values.
 */
using System.Collections.Generic;
using System.IO;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA
{
  public interface IDFATypeCompiler
  {
    TypeRepresentationInfoForDFA PrepareClassDeclarationsForDFA(Lifetime lifetime, NewDFAInfoDto typeRepresentationInfoForDfa, IStackFrame frame, IEvaluationOptions options,
      IMetadataTypeInfo semanticType, DfaCollectedAssembliesResult collectedAssembliesResult, ICollection<string> assemblyVisibleToNames, out StaticDFAInformation staticDFAInformation);

    byte[] CompileClass(IMetadataTypeInfo currentSemanticType, IStackFrame frame, IEvaluationOptions options, TypeRepresentationInfoForDFA typeRepresentationInfoForDfa,
      int execColumn, DfaCollectedAssembliesResult references, Lifetime lifetime, bool needToProhibitStringHandlers,
      out MemoryStream pdbStream, out Location remappedCurrentPoint);
  }
}
