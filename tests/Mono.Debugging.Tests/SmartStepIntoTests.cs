/*
 * Checks that smart step into matches the call sites the editor reports for a sequence point's
 * range against the step targets found in IL. The matching pairs each target with a site of the
 * same name, in source order. A fake editor records the path it was asked about and returns three
 * fixed call sites. A test subclass exposes the protected customization step. Fake symbol objects
 * supply the sequence point, with all four line and column getters answering 1, and a document
 * whose URL is a file URL. The test then reads back each element's presentation and document
 * offset.
 */
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.SymReaders;
using Mono.Debugging.Client;
using Mono.Debugging.Utils;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class SmartStepIntoTests
  {
    private sealed class Ide : IExpressionRangeProvider
    {
      public string AskedPath;

      /// <summary>
      /// The requested range is ignored, so the same three sites come back in source order. Missing
      /// has no matching step target, and Load's text spans a line break and two tabs.
      /// </summary>
      public IReadOnlyList<CallSiteExpressionInfo> GetExpressionListForRange(string path, int startLine, int startColumn, int endLine, int endColumn)
      {
        AskedPath = path;
        return new[]
        {
          new CallSiteExpressionInfo("Load", "Load(\n\t\tname)", 10, 20),
          new CallSiteExpressionInfo("Missing", "Missing()", 21, 30),
          new CallSiteExpressionInfo("Save", "Save(x)", 31, 38),
        };
      }
    }

    private sealed class Provider(IExpressionRangeProvider ide) : SmartStepIntoProvider(JetBrains.Util.Logging.Logger.GetLogger<Provider>(), ide)
    {
      /// <summary>
      /// Gives the test access to the protected customization, which rewrites the elements in
      /// place.
      /// </summary>
      public void Customize(List<SmartStepIntoElement> elements, IManagedSequencePoint point) => CustomizeSmartStepIntoElements(elements, point);
      public override SmartStepIntoInfo GetSmartStepIntoInfo(long threadId) => null;
    }

    [Fact]
    public void CallSitesFromTheIdeNameTheStepTargetsInSourceOrderAndUnmatchedOnesAreSkipped()
    {
      var document = Answers.Create<IManagedSymbolDocument>(name => name == "get_Url" ? new SymbolUrl("file:///src/App.cs", null) : null);
      var point = Answers.Create<IManagedSequencePoint>(name => name switch { "get_Document" => document, "get_StartLine" or "get_EndLine" or "get_StartColumn" or "get_EndColumn" => (object) 1, _ => null });
      var elements = new List<SmartStepIntoElement>
      {
        new("Load", 1, 0, CallType.Normal), new("Save", 2, 4, CallType.Normal), new("Load", 3, 8, CallType.Normal)
      };
      var ide = new Ide();

      new Provider(ide).Customize(elements, point);

      // The file URL is turned into a plain path before the editor is asked.
      Assert.Equal("/src/App.cs", ide.AskedPath);
      // The first Load takes the only Load site, with its newline and tabs folded to one space.
      // Save takes Save(x), skipping the unmatched Missing. The second Load has no Load site left,
      // so it keeps a null presentation and offset -1.
      Assert.Equal(new[] { "Load( name)", "Save(x)", null }, elements.ConvertAll(element => element.Presentation));
      Assert.Equal(new[] { 10, 31, -1 }, elements.ConvertAll(element => element.DocumentStartOffset));
    }
  }
}
