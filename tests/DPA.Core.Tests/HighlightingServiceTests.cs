/*
 * Writes a small C# file to a temp path, opens it in a text control, and adds one LOH allocation
 * issue whose caller frame's sequence point points at a statement in that file. It then polls the
 * document's markup until the highlighting service adds a DPA highlighter. It checks that the
 * highlighter covers only the called method's name and that the gutter marker covers the whole
 * statement line. The document checksum in the issue is the SHA-256 of the same text, so it
 * matches the file on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using JetBrains.Application.Components;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Ide.Core.DocumentsMarkup;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.TextControls;
using JetBrains.ReSharper.Psi;
using JetBrains.Rider.Model;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;

namespace DPA.Core.Tests
{
  public class HighlightingServiceTests
  {
    private const string Text = "class Shop\n{\n  void Load()\n  {\n    var report = ReadReport();\n  }\n}";

    [Fact]
    public void AnIssueFrameInAnOpenEditorIsHighlightedOnTheCallOfTheNextFrame()
    {
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      // A new GUID per run keeps parallel or repeated runs from sharing a file.
      var path = Path.Combine(Path.GetTempPath(), $"dpa-highlighting-{Guid.NewGuid():N}.cs");
      File.WriteAllText(path, Text);
      var locks = new JetBrains.Application.Threading.Threading();
      var issues = new FilteredIssues();
      var frames = new FrameAggregator(lifetime, issues, new PdbFileNameToSolutionFile(locks, null));
      var solution = new HostSolution(lifetime, new ComponentContainer(lifetime));
      solution.Register(new PsiServices());
      IDocumentMarkupManager markups = new DocumentMarkupManager();
      var editors = new TextControlHost();
      // The service is not referenced again; the test observes it only through the markup model.
      _ = new HighlightingService(locks, markups, editors, issues, new HighlightingsOn(), frames, new DocumentChecksumsCache(), null,
        new ModifiedRangeStorage(locks), new FilterByStackFrame(frames), null, null, solution, null,
        new SolutionStatistics(new DpaUsagesCollector(new FeatureUsageLogger())), new MainThreadLifetime(lifetime), lifetime);
      var document = new FileDocument(path);
      // The editor is open before the issue arrives, so highlighting happens for an already open
      // document.
      editors.Open(lifetime, new TextControlId("1"), new TextControl(document));

      // The statement `var report = ReadReport();` (line 5, columns 5 to 31) calls the issue's top frame.
      issues.ActiveIssues.Add(new IssueId(1), Issue(path, SHA256.HashData(Encoding.UTF8.GetBytes(Text)), new DocumentPosition(5, 5, 5, 31)));
      var markup = markups.GetMarkupModel(document);
      // Polls at most 250 times 20 ms, about five seconds.
      for (var i = 0; i < 250 && !markup.GetHighlightersEnumerable(HighlightingService.DpaHighlightingKey).Any(); i++)
        Thread.Sleep(20);

      var highlighter = Assert.Single(markup.GetHighlightersEnumerable(HighlightingService.DpaHighlightingKey));
      // Within the caller's statement, only the callee's name, the top frame's method ReadReport,
      // is highlighted.
      Assert.Equal("ReadReport", document.GetText(highlighter.Range));
      // The gutter marker spans the full line, indentation included.
      Assert.Equal("    var report = ReadReport();", document.GetText(Assert.Single(markup.GetHighlightersEnumerable(HighlightingService.DpaGutterKey)).Range));
      File.Delete(path);
    }

    private static Issue Issue(string path, byte[] checksum, DocumentPosition position)
    {
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(1), new AllocationOccurrencePayload(2_000_000),
        new SessionInfo("/app/App", DateTime.UtcNow));
      var module = new Module("App.dll");
      var document = new Document(path, new Guid("8829d00f-11b8-4213-878b-770e8597ac16"), checksum);
      // The top frame has no sequence point; only the caller Load carries the position and the
      // document.
      var top = new StackFrame(new StackFrameId(1), new Method(module, new MethodNameParts("Shop", "ReadReport", "")), null, 0);
      var caller = new StackFrame(new StackFrameId(2), new Method(module, new MethodNameParts("Shop", "Load", "")),
        new DPA.Core.Model.SequencePoint(new SequencePointId(1), new[] { position }, document), 0);
      return new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(1), IssueType.AllocationLoh,
        new AllocationIssuePayload("System.Byte[]"), occurrence, occurrence, occurrence, new StackTrace(new[] { top, caller }));
    }

    /// <summary>
    /// Holds the active issues the service reads; the state is Ready from the start and Reanalyze
    /// does nothing.
    /// </summary>
    private class FilteredIssues : ICodebaseFilterService
    {
      public IDictionaryEvents<IssueId, Issue> ActiveIssues { get; } = new DictionaryEvents<IssueId, Issue>("issues");
      public IAsyncDataProvider<ProcessingState> State { get; } = DataProviders.CreateAsync(ProcessingState.Ready);
      public void Reanalyze() { }
    }

    private class HighlightingsOn : IHighlightingSettingsService
    {
      /// <summary>
      /// Highlighting is switched on.
      /// </summary>
      public ViewableProperty<bool> HighlightingsEnabled { get; } = new(true);
    }
  }
}
