/*
 * Checks that the primitive presenter renders values as C# literal text. A fake role hands the
 * given object out of GetPrimitive, and the presented parts are joined into one string. Chars get
 * single quotes, booleans are lowercase, and a long has no suffix.
 */
using System.Linq;
using System.Threading;
using Mono.Debugging.Backend.Values.Render.ValuePresenters;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Tests
{
  public class ValuePresentersTests
  {
    private static string Present(object primitive)
    {
      var role = ILCodeInterpreterTests.Answers.Create<IPrimitiveValueRole>(name => name == "GetPrimitive" ? primitive : null);
      var presentation = new PrimitivePresenter<object>().PresentValue(role, null, PresentationOptions.Default, null, CancellationToken.None);
      return string.Concat(presentation.Value.Select(part => part.Value));
    }

    [Fact]
    public void PrimitivesArePresentedAsCSharpLiterals()
    {
      Assert.Equal("'a'", Present('a'));
      Assert.Equal("true", Present(true));
      Assert.Equal("1.5", Present(1.5));
      Assert.Equal("-7", Present(-7L));
    }
  }
}
