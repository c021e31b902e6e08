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
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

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

        var (frames, closureType) = StackOf(folder);
        if (frames.Length == 0)
          Console.WriteLine($"No closure in the C# code of {folder}: no closure allocation issue to explain");
        else
        {
          Console.WriteLine($"Issue: closure allocation of {closureType}, stack:\n" + string.Join("\n", frames.Select(f => "  " + f)));
          Attach(solution, new StackTrace(frames), closureType);
        }
        var missing = new StackFrame(new Method(new Module("Vendor.dll"), new MethodNameParts("Vendor.Cache", "Fill", "")),
          new SequencePoint(SequencePointId.Empty, [new DocumentPosition(3, 5, 3, 20)], new Document("/nowhere/Cache.cs", Guid.Empty, null)), 0);
        Console.WriteLine($"Issue: closure allocation in code outside the solution, stack:\n  {missing}");
        Attach(solution, new StackTrace([missing]), "Vendor.Cache+<>c__DisplayClass0_0");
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
    public static void Attach(HostSolution solution, StackTrace stackTrace, string closureType)
    {
      var session = new SessionInfo(new SessionId(1), "Shop", "/shop/Shop.dll", DateTime.UtcNow);
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(1), new AllocationOccurrencePayload(3_145_728), session);
      var issue = new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(1), IssueType.AllocationClosure,
        new AllocationIssuePayload(closureType), occurrence, occurrence, occurrence, stackTrace);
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

    /// <summary>
    /// The stack of the first closure in the folder's C# code (a lambda or anonymous method in a method that captures a local or a parameter),
    /// as the collector would see its allocation: the method with the call that takes the closure, that method's callers in the code
    /// (one each, up to six frames), and the library method the closure is handed to; with the closure's type. No frames without a closure.
    /// </summary>
    public static (StackFrame[] Frames, string ClosureType) StackOf(string folder)
    {
      var compilation = new DpaAiCodeModel(folder).Compilation;
      var module = new Module(Path.GetFileName(Path.TrimEndingDirectorySeparator(folder)) + ".dll");
      var closures = from tree in compilation.SyntaxTrees
        let model = compilation.GetSemanticModel(tree)
        from lambda in tree.GetRoot().DescendantNodes().OfType<AnonymousFunctionExpressionSyntax>()
        where lambda.FirstAncestorOrSelf<BaseMethodDeclarationSyntax>() != null
          && model.AnalyzeDataFlow(lambda)!.CapturedInside.Any(captured => captured is not IParameterSymbol { IsThis: true })
        select (model, lambda);
      if (closures.FirstOrDefault() is not ({ } closureModel, { } closure))
        return ([], "");
      var declaration = closure.FirstAncestorOrSelf<BaseMethodDeclarationSyntax>()!;
      var method = closureModel.GetDeclaredSymbol(declaration)!;
      var call = closure.Parent is ArgumentSyntax { Parent.Parent: InvocationExpressionSyntax invocation } ? invocation : null;
      var frames = new List<StackFrame> { Frame(method, module, call ?? (SyntaxNode)closure) };
      for (var callee = method; frames.Count < 6 && CallerOf(compilation, callee) is ({ } callSite, { } caller); callee = caller)
        frames.Add(Frame(caller, module, callSite.FirstAncestorOrSelf<StatementSyntax>() ?? (SyntaxNode)callSite));
      if (call != null && closureModel.GetSymbolInfo(call).Symbol is IMethodSymbol { DeclaringSyntaxReferences.IsEmpty: true } library)
        frames.Add(Frame(library.ReducedFrom ?? library, new Module(library.ContainingAssembly.Name + ".dll"), null));
      var ordinal = declaration.Parent is TypeDeclarationSyntax type ? type.Members.IndexOf(declaration) : 0;
      return (frames.ToArray(), $"{DpaAiCodeModel.ClrName(method.ContainingType)}+<>c__DisplayClass{ordinal}_0");
    }

    /// <summary>The first call of the method in the code, and the method it is made in.</summary>
    private static (InvocationExpressionSyntax?, IMethodSymbol?) CallerOf(Compilation compilation, IMethodSymbol method) =>
      (from tree in compilation.SyntaxTrees
        let model = compilation.GetSemanticModel(tree)
        from call in tree.GetRoot().DescendantNodes().OfType<InvocationExpressionSyntax>()
        where SymbolEqualityComparer.Default.Equals(model.GetSymbolInfo(call).Symbol?.OriginalDefinition, method)
        let caller = call.FirstAncestorOrSelf<BaseMethodDeclarationSyntax>()
        where caller != null
        select ((InvocationExpressionSyntax?)call, model.GetDeclaredSymbol(caller))).FirstOrDefault();

    /// <summary>A frame of the method, at the code's place in its file (none for library code).</summary>
    private static StackFrame Frame(IMethodSymbol method, Module module, SyntaxNode? code)
    {
      var span = code?.GetLocation().GetLineSpan();
      var sequencePoint = span is not { } s ? null : new SequencePoint(SequencePointId.Empty,
        [new DocumentPosition(s.StartLinePosition.Line + 1, s.StartLinePosition.Character + 1, s.EndLinePosition.Line + 1, s.EndLinePosition.Character + 1)],
        new Document(s.Path, Guid.Empty, null));
      return new StackFrame(new Method(module, new MethodNameParts(DpaAiCodeModel.ClrName(method.ContainingType), method.Name, "")), sequencePoint, 0);
    }

    private sealed class MessageBoxes : INotificationsPublisher
    {
      public void ShowInsufficientResourceEtwNotification() => Console.WriteLine("Notification: insufficient ETW resources");

      public void ShowMessageBox(string title, string message) => Console.WriteLine($"Message box \"{title}\": {message}");
    }
  }
}
