// Stands in for the host platform's view model of the licence conflict window.
namespace JetBrains.UI.License2.Conflict;

public class LicenseConflictViewModel
{
}
