// Stands in for the IDE's test group of the solution item menu.

namespace JetBrains.ReSharper.Feature.Services.Menu;

public class IntoSolutionItemGroup_Test
{
}
