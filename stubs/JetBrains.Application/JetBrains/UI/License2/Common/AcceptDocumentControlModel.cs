// Stands in for the host platform's model of the licence dialogs' accept-a-document control.
namespace JetBrains.UI.License2.Common;

public class AcceptDocumentControlModel
{
}
