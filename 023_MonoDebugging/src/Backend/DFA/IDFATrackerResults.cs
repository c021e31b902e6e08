/*
 * Exposes data-flow tracker results as pairs of an IL instruction and the metadata method it calls
 * directly.
 */
using System.Collections.Generic;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Backend.DFA
{
    public interface IDFATrackerResults
    {
        IEnumerable<InstructionMethod> FirstLevelCalledMethods { get; }
        
        public record InstructionMethod(Instruction Instruction, IMetadataMethod Method);
    }

}
