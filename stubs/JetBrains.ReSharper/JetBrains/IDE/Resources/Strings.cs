// Stands in for the IDE's user interface texts.
namespace JetBrains.IDE.Resources;

public static class Strings
{
  public static string PathDoesnTExist_Text => "The path doesn't exist";
}
