/*
 * Supplies the shared dotCover options page context as a shell component, overriding IsRider to
 * report true.
 */
using JetBrains.dotCover.EntryPoints.Common.Options;
using JetBrains.Application;
using JetBrains.Application.Parts;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Options
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class DotCoverRiderOptionsPageContext : DotCoverOptionsPageContext
  {
    public override bool IsRider => true;
  }
}
