// Stands in for the host platform's help viewer.

namespace JetBrains.Application.UI.Help;

public class HelpSystem
{
}
