/*
 * Checks that a hidden-base-member decorator reports the wrapped reference's Parent as its own,
 * using a member whose Parent is a known owner.
 */
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Tests
{
  public class ValueReferencesTests
  {
    [Fact]
    public void AHiddenBaseMemberHangsOffTheObjectThatOwnsIt()
    {
      var owner = ILCodeInterpreterTests.Answers.Create<IValueReference<object>>(_ => null);
      var member = ILCodeInterpreterTests.Answers.Create<IValueReference<object>>(name => name == "get_Parent" ? owner : null);

      Assert.Same(owner, new HiddenBaseMemberReferenceDecorator<object>(member, null).Parent);
    }
  }
}
