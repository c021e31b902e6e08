// One runtime filter: a name mask and whether it is on.
namespace JetBrains.dotCover.Model.Interface.Filtering
{
  public record FilterEntry(string Value, bool Enabled);
}
