// Stands in for the IDE's built-in checks of a path control.
namespace JetBrains.IDE.UI.Extensions.PathActions;

public enum BeSimplePathValidationRules
{
  OnlyExists,
  NotEmpty,
  SHOULD_EXIST = OnlyExists,
  SHOULD_BE_ABSOLUTE,
}
