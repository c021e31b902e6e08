// Stands in for the IDE's protocol extension of an editor's markup model that the frontend asks for a highlighter's tooltip by its id.
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

[RdExt]
public class TooltipProviderModel : RdReflectionBindableBase
{
  public RdCall<long, TooltipModel?> GetTooltip { get; }
}
