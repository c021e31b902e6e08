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
  private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "DpaAi");

  private static DpaAiAttachments.AssistantFileAttachment[] Attach(HostSolution solution, StackFrame[] frames, int usedTokens)
  {
    var (_, ranges, _) = DpaAiAttachments.SelectCodeRanges(solution, new StackTrace(frames), solution.GetComponent<FqnNavigator>(), new ModifiedRangeStorage(solution.Locks));
    return DpaAiAttachments.FindByStacktrace(ranges, solution.GetComponent<ICodeSetProvider>(), usedTokens);
  }

  [Fact]
  public void ZonesActivatorGatesTheDpaComponents()
  {
    using var off = new LifetimeDefinition();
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
    DpaAiJob.Attach(solution, new StackTrace(DpaAiJob.StackOf(Folder)));
    var (_, _, message) = Assert.Single(chat.Sessions);
    Assert.Contains("Allocated closure type", message.UserMessage);
    Assert.Contains("at Shop.OrderService.Total", message.SystemPrompt);
    Assert.Contains(message.Attachments, attachment => attachment.Path.EndsWith("OrderService.cs") && attachment.Text.Contains("CLOSURE_STARTS_HERE"));

    DpaAiJob.Attach(solution, new StackTrace([DpaAiJob.StackOf(Folder)[2]]));
    Assert.Single(chat.Sessions);
  }

  [Fact]
  public void StackFramesCodeIsAttachedWithMarksAndUnknownCodeGivesNone()
  {
    using var definition = new LifetimeDefinition();
    var (_, solution) = DpaAiJob.Start(definition.Lifetime, Folder, DpaAiJob.IdeZones);
    var attachments = Attach(solution, DpaAiJob.StackOf(Folder), 0);
    Assert.Equal(new[] { "OrderService.cs", "Order.cs" }, attachments.Select(a => Path.GetFileName(a.Path)));
    Assert.Contains("/* ISSUE_STARTS_HERE */myOrders.Where(/* CLOSURE_STARTS_HERE. Captured objects: customer */order =>", attachments[0].Text);
    Assert.Contains("total += Total(customer);", attachments[0].Text);
    var outside = DpaAiJob.StackOf(Folder)[2];
    Assert.Empty(Attach(solution, [outside], 0));
  }

  [Fact]
  public void TokenBudgetLeftByThePromptBoundsTheAttachments()
  {
    using var definition = new LifetimeDefinition();
    var (_, solution) = DpaAiJob.Start(definition.Lifetime, Folder, DpaAiJob.IdeZones);
    var frames = DpaAiJob.StackOf(Folder);
    var all = string.Concat(Attach(solution, frames, 0).Select(a => a.Text));
    var tight = string.Concat(Attach(solution, frames, DpaAiAssistantParameters.SystemContextTokenLimit - 30).Select(a => a.Text));
    Assert.Contains("Report(", all);
    Assert.DoesNotContain("Report(", tight);
    Assert.True(tight.Length < all.Length);
    Assert.Empty(Attach(solution, frames, DpaAiAssistantParameters.SystemContextTokenLimit + 100));
  }
}
