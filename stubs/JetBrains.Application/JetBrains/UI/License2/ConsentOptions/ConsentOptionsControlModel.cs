// Stands in for the host platform's model of the consent options control.
namespace JetBrains.UI.License2.ConsentOptions;

public class ConsentOptionsControlModel
{
}
