// Stands in for the IDE's registry of the controls that hand data rules to actions invoked on them; a grid keeps its own rules here (BeTreeGrid.GetDataContext).
using JetBrains.ProjectModel;

namespace JetBrains.IDE.UI.Extensions.Properties;

[SolutionComponent]
public class BeControlsDataRuleProvider
{
}
