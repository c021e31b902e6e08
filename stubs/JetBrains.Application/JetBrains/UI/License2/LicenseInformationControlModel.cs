// Stands in for the host platform's model of the licence information control.
namespace JetBrains.UI.License2;

public class LicenseInformationControlModel
{
}
