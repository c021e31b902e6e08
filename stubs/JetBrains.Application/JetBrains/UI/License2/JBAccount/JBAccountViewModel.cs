// Stands in for the host platform's view model of the account management control.
namespace JetBrains.UI.License2.JBAccount;

public class JBAccountViewModel
{
}
