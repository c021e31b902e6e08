/*
 * Holds processing scopes keyed by build configuration. It offers a synchronous try-lookup of an
 * existing scope and an asynchronous get-or-create.
 */
namespace DPA.Core.Assembler
{
    public interface IProcessingScopeContainer
    {
        bool TryGetProcessingScope(DPA.Core.Model.BuildConfigurationInfo buildConfigurationInfo, out IProcessingScope processingScope);
        
        System.Threading.Tasks.Task<ProcessingScope> GetOrCreateProcessingScopeImpl(
            DPA.Core.Model.BuildConfigurationInfo buildConfigurationInfo
        );
    }
}
