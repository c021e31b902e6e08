/*
 * Checks that ReturnValueKeyPresenter applies only to return-value references. For a return value
 * whose function has no readable metadata, it presents the default key "Function returned",
 * flagged as a literal. The session is built directly with null MetadataStorage, so nothing can be
 * read about the function's module.
 */
using System.Threading;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.Steppers.Impl;

namespace Mono.Debugging.Win32.Tests
{
  public class ReturnValueTests
  {
    /// <summary>A function of a module whose metadata the session does not hold.</summary>
    private sealed class Function : ICorDebugFunction, ICorDebugClass
    {
      public int GetToken(out uint token) { token = 0x06000001; return 0; }
      public int GetModule(out ICorDebugModule module) { module = null; return 0; }
      public int GetClass(out ICorDebugClass corClass) { corClass = this; return 0; }
      /// <summary>
      /// Fails with -1, so the function has no IL body to read.
      /// </summary>
      public int GetILCode(out ICorDebugCode code) { code = null; return -1; }
      public int GetCurrentVersionNumber(out uint version) { version = 1; return 0; }
      public int CreateBreakpoint(out ICorDebugFunctionBreakpoint breakpoint) => throw new System.NotSupportedException();
      public int GetStaticFieldValue(uint fieldDef, ICorDebugFrame frame, out ICorDebugValue value) { value = null; return -1; }
    }

    [Fact]
    public void AReturnedValueIsKeyedAsReturnedByItsFunctionOrByItsDefaultName()
    {
      var session = new GenericCoreClrDebuggerSession(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger<ReturnValueTests>(),
        new Mono.Debugging.Client.DebuggerOptions.DebuggerSessionOptions(), null, null, null, new RazorPathResolution.RazorFilePathResolverManager(), null)
        { MetadataStorage = null };
      // Wraps null; for the presenter, only the kind of reference matters.
      var value = SimpleCorValue.Create(null);
      var returned = new ReturnValueManager.ReturnValueReference(value, new Function(), session, null, null);
      var presenter = new ReturnValueKeyPresenter();

      Assert.True(presenter.IsApplicable(returned, PresentationOptions.Default));
      // A plain SimpleValueReference over the same value is not applicable, so applicability
      // follows the reference's kind, not its value.
      Assert.False(presenter.IsApplicable(new SimpleValueReference<ICorValue>(value, null, null), PresentationOptions.Default));
      var key = presenter.PresentKey(returned, PresentationOptions.Default, CancellationToken.None);
      Assert.Equal("Function returned", key.KeyName);
      Assert.Equal(ValueFlags.Literal, key.Flags);
    }
  }
}
