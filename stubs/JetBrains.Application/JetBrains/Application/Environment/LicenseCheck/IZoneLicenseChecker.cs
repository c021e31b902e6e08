// Stands in for the host platform's marker of a component whose licence gates its zone.
namespace JetBrains.Application.Environment.LicenseCheck;

public interface IZoneLicenseChecker
{
}
