// Stands in for the host platform's schema of settings computed from other settings.
namespace JetBrains.Application.Settings.Calculated.Interface;

public interface ICalculatedSettingsSchema
{
}
