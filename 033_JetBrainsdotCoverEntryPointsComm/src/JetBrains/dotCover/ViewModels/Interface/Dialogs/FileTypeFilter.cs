// A file type a file dialog offers: its description and mask.
namespace JetBrains.dotCover.ViewModels.Interface.Dialogs
{
  public record FileTypeFilter(string Description, string Mask);
}
