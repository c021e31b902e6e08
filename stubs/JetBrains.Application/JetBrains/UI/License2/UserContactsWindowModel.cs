// Stands in for the host platform's model of the licence dialogs' user contacts window.
namespace JetBrains.UI.License2;

public class UserContactsWindowModel
{
}
