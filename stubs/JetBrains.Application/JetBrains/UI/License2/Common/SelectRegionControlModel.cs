// Stands in for the host platform's model of the licence dialogs' region choice.
namespace JetBrains.UI.License2.Common;

public class SelectRegionControlModel
{
}
