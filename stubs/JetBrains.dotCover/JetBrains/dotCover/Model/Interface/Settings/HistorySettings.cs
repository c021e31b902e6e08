// Stands in for the coverage engine's history of coverage configurations; none is kept here.
using JetBrains.Application;

namespace JetBrains.dotCover.Model.Interface.Settings;

[ShellComponent]
public class HistorySettings : IHistorySettings
{
}
