// Stands in for the host platform's view model of the early-access start control.
namespace JetBrains.UI.License2.EAP;

public class StartEapViewModel
{
}
