// Stands in for the IDE's texts of its shared features.
namespace JetBrains.ReSharper.Feature.Services.Resources;

public static class Strings
{
  public static string ChangeWrappingOfWordsActionText => "Soft-Wrap";
}
