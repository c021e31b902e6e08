// Stands in for the host platform's model of the licence dialogs' sliding content.
namespace JetBrains.UI.License2.Common;

public interface IControlWithSlidingContentModel
{
}
