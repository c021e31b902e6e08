/*
 * Formats a value whose presentation text is "42" through ImmediateFormatter under the given
 * flags, and returns the error flag. The value answers only GetValuePresentation. Every frame
 * member returns a session whose members all return a tracker answering null, and the object
 * manager returns an empty list.
 */
using JetBrains.Collections.Viewable;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class ImmediateFormatterTests
  {
    private static string Format(PresentationFlags flags, out bool error)
    {
      var presentation = SimplePresentation.Create(PresentationBuilder.New().Default("42"), flags);
      var value = Answers.Create<IValue>(name => name == "GetValuePresentation" ? presentation : null);
      var tracker = Answers.Create<IEvaluateResultTracker>(_ => null);
      var frame = Answers.Create<IStackFrame>(_ => Answers.Create<IDebuggerSession>(_ => tracker));
      var objects = Answers.Create<IDebuggerRuntimeObjectManager>(_ => new ViewableList<DebuggerRuntimeObject>());
      return new ImmediateFormatter(objects).Format(value, frame, PresentationOptions.Default, default, out error, out _);
    }

    [Fact]
    public void AnErrorIsShownAsAnErrorAndARefreshableValueAsItsText()
    {
      // An error presentation keeps its text and sets error; a refreshable one gives the same text
      // without error.
      Assert.Equal("42", Format(PresentationFlags.Error, out var error));
      Assert.True(error);
      Assert.Equal("42", Format(PresentationFlags.Refresh, out error));
      Assert.False(error);
    }
  }
}
