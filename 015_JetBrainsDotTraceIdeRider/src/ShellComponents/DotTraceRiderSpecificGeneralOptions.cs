/*
 * Reads whether the product runs in internal mode and stores the answer at construction.
 */
using JetBrains.Application;
using JetBrains.Application.Environment.Helpers;
using JetBrains.Application.Environment.RunsProducts;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.DotTrace.Features.Debugger.Local.MetadataReading;
using JetBrains.DotTrace.Ide.Core.Common.Options;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class DotTraceRiderSpecificGeneralOptions : DotTraceIdeSpecificGeneralOptions
  {
    /// <summary>
    /// Set once in the constructor and never changed, because the field is readonly.
    /// </summary>
    private readonly bool myIsInternal;

    public DotTraceRiderSpecificGeneralOptions(ProductConfigurations configurations)
    {
      // Internal mode is checked once, so a later change in configuration does not reach this
      // field.
      myIsInternal = configurations.IsInternalMode();
    }
  }
}
