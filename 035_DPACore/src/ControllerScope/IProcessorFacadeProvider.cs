/*
 * Publishes the current processor facade as a read-only property, which observers can follow
 * whenever its value changes.
 */
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;

namespace DPA.Core.ControllerScope
{
    [DerivedComponentsInstantiationRequirement(InstantiationRequirement.DemandAnyThread)]
    public interface IProcessorFacadeProvider
    {
        IReadonlyProperty<IProcessorFacade> ProcessorFacade { get; }
    }
}
