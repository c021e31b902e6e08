/*
 * Builds a presentation scope for one build configuration, bounded by both a lifetime and a
 * main-thread lifetime.
 */
namespace DPA.Core.Assembler
{
    public interface IPresentationScopeFactory
    {
        void CreatePresentationScope(JetBrains.Lifetimes.Lifetime lifetime, DPA.Core.Util.MainThreadLifetime mainThreadLifetime, DPA.Core.Model.BuildConfigurationInfo buildConfigurationInfo);
    }
}
