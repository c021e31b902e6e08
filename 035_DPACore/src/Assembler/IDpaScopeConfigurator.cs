/*
 * A hook with one setup method for each kind of scope: solution, processing and presentation. Each
 * method receives its scope and the lifetime that bounds it.
 */
namespace DPA.Core.Assembler
{
    public interface IDpaScopeConfigurator
    {
        void SetupSolutionScope(SolutionScope scope, JetBrains.Lifetimes.Lifetime lifetime);

        void SetupProcessingScope(ProcessingScope scope, JetBrains.Lifetimes.Lifetime lifetime);

        void SetupPresentationScope(PresentationScope scope, JetBrains.Lifetimes.Lifetime lifetime);
    }
}
