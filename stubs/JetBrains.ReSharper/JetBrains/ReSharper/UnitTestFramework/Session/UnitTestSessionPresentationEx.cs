// Stands in for the IDE's presentation of a test in a session.
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.UI.RichText;

namespace JetBrains.ReSharper.UnitTestFramework.Session;

public static class UnitTestSessionPresentationEx
{
  public static RichText ToPresentation(this IUnitTestSession session, IUnitTestElement element) => new(element.ShortName);
}
