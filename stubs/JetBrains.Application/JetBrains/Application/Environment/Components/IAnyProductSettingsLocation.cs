// Stands in for the host platform's place of the settings shared by its products; the host hands it in.
namespace JetBrains.Application.Environment.Components;

public interface IAnyProductSettingsLocation
{
}
