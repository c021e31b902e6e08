/*
 * Records entry into a first-level callee together with the instruction passed as last.
 */
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Backend.DFA
{
    public interface IDFAMethodExecutionTracker
    {
        void TrackEnteredFirstLevelMethod(IMetadataMethod callee, Instruction last);
    }
}
