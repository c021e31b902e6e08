// Plays the IDE for the DPA AI explain action (025) over the C# files of a folder: 001's activator turns the DPA zones on, the
// component host creates 025's components, an issue is explained through the chat stand-in, and an issue whose code isn't in the
// solution gets the part's not-found message box.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation.Impl;
using DPA.Core.SolutionComponents;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Actions.ActionManager;
using JetBrains.DocumentModel;
using JetBrains.DPA.Ide.AI.Actions;
using JetBrains.DPA.Ide.Core;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Core.Presentation;
using DPA.Core.Model.Issues;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Model;
using JetBrains.UsageStatistics.FUS.Collectors;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.Util;

namespace Host.Jobs
{
  public class DpaAiJob : IHostJob
  {
    /// <summary>The zones the IDE itself has on for this plug-in; its backend environment zone lets 001's activator turn the DPA zones on.</summary>
    public static readonly Type[] IdeZones =
      { typeof(IProjectModelZone), typeof(PsiFeaturesImplZone), typeof(IRiderModelZone), typeof(IArtificialIntelligenceZone), typeof(IRiderBackendFeatureEnvironmentZone) };

    public string Name => "dpa-ai";

    public string Usage => "[folder]: explains a closure allocation issue in the folder's C# code (examples/dpa-ai) through the AI chat stand-in";

    public int Run(string[] args)
    {
      var folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "DpaAi"));
      foreach (var zones in new[] { IdeZones[..^1], IdeZones })
      {
        using var definition = new LifetimeDefinition();
        var (catalog, solution) = Start(definition.Lifetime, folder, zones);
        Console.WriteLine($"IDE zones: [{string.Join(", ", zones.Select(z => z.Name))}] -> DPA zone {(catalog.IsZoneActive(typeof(IDpaZone)) ? "on" : "off")}");
        foreach (var component in solution.GetComponents<object>().Where(c => c.GetType().Namespace!.StartsWith("DPA.") || c.GetType().Namespace!.StartsWith("JetBrains.DPA")))
          Console.WriteLine($"  created {component.GetType().FullName}");
        if (!catalog.IsZoneActive(typeof(IDpaZone))) continue;

        var frames = StackOf(folder);
        Console.WriteLine("Issue: closure allocation, stack:\n" + string.Join("\n", frames.Select(f => "  " + f)));
        Attach(solution, new StackTrace(frames));
        var missing = new StackFrame(new Method(new Module("Vendor.dll"), new MethodNameParts("Vendor.Cache", "Fill", "")),
          new SequencePoint(SequencePointId.Empty, [new DocumentPosition(3, 5, 3, 20)], new Document("/nowhere/Cache.cs", Guid.Empty, null)), 0);
        Console.WriteLine($"Issue: closure allocation in code outside the solution, stack:\n  {missing}");
        Attach(solution, new StackTrace([missing]));
      }
      return 0;
    }

    /// <summary>The shell with 001 and 025's components and the IDE's, and a solution of the folder's files.</summary>
    public static (ComponentCatalog, HostSolution) Start(Lifetime lifetime, string folder, Type[] ideZones)
    {
      var catalog = new ComponentCatalog(new[] { typeof(JetBrains.DPA.Ide.AI.DpaAiUsagesCollector).Assembly, typeof(SolutionScopeComponent).Assembly, typeof(JetBrains.DPA.Ide.RiderActivator.Activators.Activator).Assembly }, ideZones);
      var shell = new ComponentContainer(lifetime).Register(new JetBrains.Application.Threading.Threading())
        .Register(new[] { typeof(ActionManager), typeof(FeatureUsageLogger) })
        .Register(catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute)))
        .Register(catalog.ComponentsMarkedWith(typeof(CounterUsagesCollectorAttribute))).Compose();
      Shell.Instance = shell;
      var solution = new HostSolution(lifetime, shell) { SolutionDirectory = VirtualFileSystemPath.Parse(folder, InteractionContext.Local) };
      foreach (var file in new DpaAiCodeModel(folder).Files) solution.Register(file);
      solution.Register(new[] { typeof(FqnNavigator), typeof(CodeSetProvider), typeof(ChatToolWindowHost), typeof(PsiServices), typeof(JetBrains.Application.Settings.SettingsStore) })
        .Register(catalog.ComponentsMarkedWith(typeof(SolutionComponentAttribute)).Where(t => t.Namespace?.StartsWith("DPA.Core.SolutionComponents") != true || t == typeof(SolutionScopeComponent))).Compose();
      // What the IDE's entry point (038) hands the solution scope: here the frontend's message box prints.
      if (solution.TryGetComponent<SolutionScopeComponent>() is { } scope) scope.NotificationsPublisher = new MessageBoxes();
      return (catalog, solution);
    }

    /// <summary>
    /// The "explain with AI" of a closure allocation issue with the stack, as the issue tool window's button asks 025's assistant:
    /// the prompt with the code ranges of the stack's frames goes to the chat stand-in, or the part's not-found text shows.
    /// </summary>
    public static void Attach(HostSolution solution, StackTrace stackTrace)
    {
      var session = new SessionInfo(new SessionId(1), "Shop", "/shop/Shop.dll", DateTime.UtcNow);
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(1), new AllocationOccurrencePayload(3_145_728), session);
      var issue = new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(1), IssueType.AllocationClosure,
        new AllocationIssuePayload("Shop.OrderService+<>c__DisplayClass2_0"), occurrence, occurrence, occurrence, stackTrace);
      var chat = solution.GetComponent<ChatToolWindowHost>();
      var asked = chat.Sessions.Count;
      solution.GetComponent<IDpaAiAssistant>().Ask(new AllocationIssueNode(issue), new ModifiedRangeStorage(solution.Locks));
      foreach (var (_, _, message) in chat.Sessions.Skip(asked))
      {
        Console.WriteLine($"Chat: user message:\n{message.UserMessage}\nChat: system prompt ({message.SystemPrompt.Length} chars):\n{message.SystemPrompt}");
        foreach (var attachment in message.Attachments)
          Console.WriteLine($"Chat: attachment {attachment.Path}:{attachment.Text}");
      }
    }

    /// <summary>The stack of the closure allocated in the sample's OrderService.Total, called from Report, with the frames' places in the source.</summary>
    public static StackFrame[] StackOf(string folder)
    {
      var path = Path.Combine(folder, "OrderService.cs");
      var lines = File.ReadAllLines(path);
      StackFrame Frame(string type, string method, string? code)
      {
        var line = code == null ? -1 : Array.FindIndex(lines, l => l.Contains(code));
        var column = line < 0 ? 0 : lines[line].IndexOf(code!, StringComparison.Ordinal);
        var sequencePoint = line < 0 ? null
          : new SequencePoint(SequencePointId.Empty, [new DocumentPosition(line + 1, column + 1, line + 1, column + 1 + code!.Length)], new Document(path, Guid.Empty, null));
        return new StackFrame(new Method(new Module(line < 0 ? "System.Linq.dll" : "Shop.dll"), new MethodNameParts(type, method, "")), sequencePoint, 0);
      }
      return
      [
        Frame("Shop.OrderService", "Total", "myOrders.Where(order => order.Customer == customer)"),
        Frame("Shop.OrderService", "Report", "total += Total(customer);"),
        Frame("System.Linq.Enumerable", "Where", null),
      ];
    }

    private sealed class MessageBoxes : INotificationsPublisher
    {
      public void ShowInsufficientResourceEtwNotification() => Console.WriteLine("Notification: insufficient ETW resources");

      public void ShowMessageBox(string title, string message) => Console.WriteLine($"Message box \"{title}\": {message}");
    }
  }
}
