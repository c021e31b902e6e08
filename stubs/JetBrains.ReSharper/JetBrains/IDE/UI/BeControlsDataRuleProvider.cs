// Stands in for the IDE backend's provider of the data rules every UI control's actions see.
namespace JetBrains.IDE.UI;

public class BeControlsDataRuleProvider
{
}
