// Stands in for the profiler libraries' questions to the user of the host that profiles.
namespace JetBrains.Profiler.Profile;

public interface IHostUI
{
  bool ShowYesNo(string id, string message, bool defaultButton);
}
