// Stands in for the host platform's templates of the licence management window.
namespace JetBrains.UI.License2.ManageWindow;

public class LicenseDataTemplates
{
}
