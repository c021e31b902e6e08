/*
 * Declares a hook that sets up a ControllerScope for a given lifetime.
 */
namespace DPA.Core.Assembler
{
    /// <summary>
    /// Marks implementing components as ones that may be instantiated on any thread.
    /// </summary>
    [JetBrains.Application.Parts.DerivedComponentsInstantiationRequirement(JetBrains.Application.Parts.InstantiationRequirement.DemandAnyThread)]
    public interface IControllerScopeConfigurator
    {
        void SetupControllerScope(DPA.Core.Assembler.ControllerScope scope, JetBrains.Lifetimes.Lifetime lifetime);
    }
}
