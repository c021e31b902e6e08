/*
 * Shell component whose updates descriptor adds nothing beyond what EmptyUpdatesDescriptor
 * provides.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Updates;

namespace JetBrains.Profilers.Components.Updates
{
    [ShellComponent(Instantiation.DemandAnyThreadSafe)]
    public class DotMemoryRiderUpdatesDescriptor : EmptyUpdatesDescriptor
    {
    }
}
