/*
 * Tests the AI explain feature for DPA issues, started on a folder of sources through DpaAiJob.
 * The DPA zone gates the components, and Explain opens one chat session holding the prompt and
 * marked code. Code ranges chosen from stack frames become file attachments with issue and closure
 * marks. Frames past a file's end, or pointing to unknown code, give nothing, and the token budget
 * left by the prompt bounds how much code is attached.
 */
using System;
using System.IO;
using System.Linq;
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.SolutionComponents;
using Host.Jobs;
using JetBrains.DPA.Ide.AI.Actions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;

namespace JetBrains.DPA.Ide.AI.Tests;

public class DpaAiTests
{
  /// <summary>
  /// The sample sources sit next to the test binaries; StackOf reads the frames and closure type
  /// from this folder.
  /// </summary>
  private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "DpaAi");

  /// <summary>
  /// usedTokens is the part of the budget already spent by the prompt, so larger values leave less
  /// room for code.
  /// </summary>
  private static DpaAiAttachments.AssistantFileAttachment[] Attach(HostSolution solution, StackFrame[] frames, int usedTokens)
  {
    // Only the ranges of the tuple are used, and a fresh ModifiedRangeStorage means no range
    // counts as edited.
    var (_, ranges, _) = DpaAiAttachments.SelectCodeRanges(solution, new StackTrace(frames), solution.GetComponent<FqnNavigator>(), new ModifiedRangeStorage(solution.Locks));
    return DpaAiAttachments.FindByStacktrace(ranges, solution.GetComponent<ICodeSetProvider>(), usedTokens);
  }

  [Fact]
  public void ZonesActivatorGatesTheDpaComponents()
  {
    using var off = new LifetimeDefinition();
    // Dropping the last entry of IdeZones leaves IDpaZone inactive, so no DPA solution component
    // is created.
    var (catalog, solution) = DpaAiJob.Start(off.Lifetime, Folder, DpaAiJob.IdeZones[..^1]);
    Assert.False(catalog.IsZoneActive(typeof(IDpaZone)));
    Assert.Null(solution.TryGetComponent<SolutionScopeComponent>());
    using var on = new LifetimeDefinition();
    (catalog, solution) = DpaAiJob.Start(on.Lifetime, Folder, DpaAiJob.IdeZones);
    Assert.True(catalog.IsZoneActive(typeof(IDpaZone)));
    Assert.NotNull(solution.TryGetComponent<SolutionScopeComponent>());
  }

  [Fact]
  public void ExplainHandsTheIssuesPromptAndCodeToTheChatAndUnknownCodeNothing()
  {
    using var definition = new LifetimeDefinition();
    var (_, solution) = DpaAiJob.Start(definition.Lifetime, Folder, DpaAiJob.IdeZones);
    var chat = solution.GetComponent<ChatToolWindowHost>();
    var (frames, closureType) = DpaAiJob.StackOf(Folder);
    DpaAiJob.Attach(solution, new StackTrace(frames), closureType);
    // Exactly one session must exist; its third element is the message that was sent.
    var (_, _, message) = Assert.Single(chat.Sessions);
    Assert.Contains("Allocated closure type", message.UserMessage);
    Assert.Contains("at Shop.OrderService.Total", message.SystemPrompt);
    Assert.Contains(message.Attachments, attachment => attachment.Path.EndsWith("OrderService.cs") && attachment.Text.Contains("CLOSURE_STARTS_HERE"));

    // A stack holding only the last frame points to unknown code, so no second session is opened.
    DpaAiJob.Attach(solution, new StackTrace([frames[^1]]), closureType);
    Assert.Single(chat.Sessions);
  }

  [Fact]
  public void StackFramesCodeIsAttachedWithMarksAndUnknownCodeGivesNone()
  {
    using var definition = new LifetimeDefinition();
    var (_, solution) = DpaAiJob.Start(definition.Lifetime, Folder, DpaAiJob.IdeZones);
    var frames = DpaAiJob.StackOf(Folder).Frames;
    var attachments = Attach(solution, frames, 0);
    // Attachments follow the frames: the issue's file OrderService.cs first, then Order.cs.
    Assert.Equal(new[] { "OrderService.cs", "Order.cs" }, attachments.Select(a => Path.GetFileName(a.Path)));
    Assert.Contains("/* ISSUE_STARTS_HERE */myOrders.Where(/* CLOSURE_STARTS_HERE. Captured objects: customer */order =>", attachments[0].Text);
    Assert.Contains("total += Total(customer);", attachments[0].Text);
    // The last frame alone maps to no known code, so no attachment is made.
    Assert.Empty(Attach(solution, [frames[^1]], 0));
  }

  [Fact]
  public void AFramePastTheEndOfItsShortenedFileGivesNoAttachments()
  {
    using var definition = new LifetimeDefinition();
    var (_, solution) = DpaAiJob.Start(definition.Lifetime, Folder, DpaAiJob.IdeZones);
    var frame = DpaAiJob.StackOf(Folder).Frames[0];
    // One past the line count puts the position beyond the file's last line.
    var past = File.ReadAllLines(frame.SequencePoint.Document.Url).Length + 1;
    // The method, sequence point id and document stay the same; only the position moves.
    var moved = new StackFrame(frame.Method, new SequencePoint(frame.SequencePoint.Id, [new DocumentPosition(past, 1, past, 2)], frame.SequencePoint.Document), 0);
    Assert.Empty(Attach(solution, [moved], 0));
  }

  [Fact]
  public void AnyFoldersClosureIsTheIssueWithItsMarksAroundWholeNodesAndCodeWithoutOneGivesNoStack()
  {
    // A fresh temp folder with one source shows that closure detection works on any folder, not
    // only the sample.
    var folder = Directory.CreateTempSubdirectory().FullName;
    File.WriteAllText(Path.Combine(folder, "Book.cs"), """
      using System.Collections.Generic;
      namespace Acme
      {
        public class Book
        {
          private readonly List<int> myDays = new();
          public int Stamp() => myDays.FindIndex(day => day > 0);
          public List<int> Late(int limit) => myDays.FindAll(delegate (int day) { return day > limit; });
          public int Count() => Late(30).Count;
        }
      }
      """);
    using var definition = new LifetimeDefinition();
    var (_, solution) = DpaAiJob.Start(definition.Lifetime, folder, DpaAiJob.IdeZones);
    var (frames, closureType) = DpaAiJob.StackOf(folder);
    // Late's anonymous delegate captures limit and is reported as the closure; Stamp's lambda
    // captures nothing.
    Assert.Equal("Acme.Book+<>c__DisplayClass2_0", closureType);
    // The frames run from Late out to its caller Count, and then to the library's List FindAll.
    Assert.Equal(new[] { "Acme.Book.Late", "Acme.Book.Count", "System.Collections.Generic.List`1.FindAll" }, frames.Select(f => f.UserMethod.NameParts.Fqn));
    var attachment = Assert.Single(Attach(solution, frames, 0));
    // The marks wrap whole syntax nodes: the issue marks surround the full FindAll call, and the
    // closure marks surround the delegate and name its captured parameter.
    Assert.Contains("/* ISSUE_STARTS_HERE */myDays.FindAll(/* CLOSURE_STARTS_HERE. Captured objects: limit */delegate (int day) { return day > limit; }/* CLOSURE_ENDS_HERE */)/* ISSUE_ENDS_HERE */;", attachment.Text);

    // With only a non-capturing lambda in the file, StackOf finds no stack at all.
    File.WriteAllText(Path.Combine(folder, "Book.cs"), "class Book { int Stamp(int[] days) => System.Array.FindIndex(days, day => day > 0); }");
    Assert.Empty(DpaAiJob.StackOf(folder).Frames);
    Directory.Delete(folder, true);
  }

  [Fact]
  public void TokenBudgetLeftByThePromptBoundsTheAttachments()
  {
    using var definition = new LifetimeDefinition();
    var (_, solution) = DpaAiJob.Start(definition.Lifetime, Folder, DpaAiJob.IdeZones);
    var frames = DpaAiJob.StackOf(Folder).Frames;
    var all = string.Concat(Attach(solution, frames, 0).Select(a => a.Text));
    // Passing the limit minus 30 as used tokens leaves only 30 tokens for code, which drops the
    // part containing Report(.
    var tight = string.Concat(Attach(solution, frames, DpaAiAssistantParameters.SystemContextTokenLimit - 30).Select(a => a.Text));
    Assert.Contains("Report(", all);
    Assert.DoesNotContain("Report(", tight);
    Assert.True(tight.Length < all.Length);
    // Used tokens above the limit leave no budget, so nothing is attached.
    Assert.Empty(Attach(solution, frames, DpaAiAssistantParameters.SystemContextTokenLimit + 100));
  }
}
