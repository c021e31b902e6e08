/*
 * Builds and sends an AI chat request that explains a selected DPA issue. Ask makes sure the chat
 * tool window is ready and runs inside the shell reentrancy guard. AskGuarded drops empty input
 * and waits until PSI documents are committed. AskInternal then logs usage and picks code ranges
 * from the issue's stack trace. It builds a long system prompt and a short visible message,
 * gathers source attachments, and opens a new chat session. That session gets a data context
 * holding the first range file's source file, and the context lives only until the session-start
 * task finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Actions.ActionManager;
using JetBrains.DPA.Ide.Core;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.DPA.Ide.Core.Utlis;
using DPA.Core.Actions;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.Resources;
using DPA.Core.SolutionComponents;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.ReSharper.Feature.Services.AI;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.DataContext;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.AI.Actions
{
  /// <summary>
  /// Solution component that serves as the DPA AI entry point and is also passed to the chat tool
  /// window as the source of the sessions it opens.
  /// </summary>
  [SolutionComponent((Instantiation)10)]
  public class AiAssistantComponent : IDpaAiAssistant, IChatSessionSource
  {
    private readonly ICodeSetProvider myCodeSetProvider;
    /// <summary>
    /// Passed to DpaAiAttachments.SelectCodeRanges to resolve stack frames to code ranges in the
    /// solution.
    /// </summary>
    private readonly FqnNavigator myFqnNavigator;
    private readonly ISolution mySolution;
    private readonly DpaAiUsagesCollector myDpaAiUsagesCollector;
    private readonly IShellLocks myShellLocks;

    public AiAssistantComponent([NotNull] ICodeSetProvider codeSetProvider, [NotNull] FqnNavigator fqnNavigator,
      [NotNull] ISolution solution, [NotNull] DpaAiUsagesCollector dpaAiUsagesCollector,
      [NotNull] IShellLocks shellLocks)
    {
      // The NotNull annotations are not checked at runtime, so each dependency is checked here and
      // a null one throws ArgumentNullException.
      myCodeSetProvider = codeSetProvider ?? throw new ArgumentNullException(nameof(codeSetProvider));
      myFqnNavigator = fqnNavigator ?? throw new ArgumentNullException(nameof(fqnNavigator));
      mySolution = solution ?? throw new ArgumentNullException(nameof(solution));
      myDpaAiUsagesCollector = dpaAiUsagesCollector ?? throw new ArgumentNullException(nameof(dpaAiUsagesCollector));
      myShellLocks = shellLocks ?? throw new ArgumentNullException(nameof(shellLocks));
    }

    /// <summary>
    /// Reported to the chat as the origin of the messages; the enum value comes from a fixed
    /// numeric cast.
    /// </summary>
    public RdAiMessageSource Source => (RdAiMessageSource)6;

    /// <summary>
    /// True only for AllocationClosure, AllocationLoh and AllocationTopSoh. This one flag controls
    /// both the hint wording in the question format and whether a hints section is appended, so it
    /// must match the types that GetIssueSpecificHints has text for.
    /// </summary>
    private bool HaveHints(IssueType issueType)
    {
      return issueType == IssueType.AllocationClosure || issueType == IssueType.AllocationLoh ||
             issueType == IssueType.AllocationTopSoh;
    }
    
    /// <summary>
    /// Returns fixed prompt text chosen by issue type. In these verbatim strings a doubled quote
    /// stands for one quote character in the prompt.
    /// </summary>
    private string GetIssueSpecificHints(IssueNode issueNode)
    {
      var issueType = issueNode.IssueType;
      if (issueType == IssueType.AllocationClosure)
      {
        return @"Let's think step by step.
1. Identify variables, fields or method parameters that has been captured in lambda expression or anonymous method to form a closure.
2. Pass captured variables as parameters: If closure captures variables from outer scope, you can pass these variables as parameters to this lambda expression or anonymous function.
Example #1. You have a closure like this:

int x = 5;
Func<int, int> adder = num => num + x;
var sum = adder(1);

You can change the signature of adder lambda expression and pass variable x as a parameter:

int x = 5;
Func<int, int, int> adder = (num, y) => num + y;
var sum = adder(1, x);

Example #2. You have a method that receives a lambda expression as a parameter:
var s = ""something"";
someInstance.DoAction(() => s.ToString());

You can change the signature of the DoAction method so that the method accepts previously captured variable as a parameter: 

var s = ""something"";
someInstance.DoAction(x => x.ToString(), s);

this way DoAction receives the s variable as a parameter and passes this invokes lambda expression with given parameter.

Example #3. You have a nested closures:
var s = ""something"";
someInstance.DoAction(o => 
{
  var concat = s + o;
  anotherInstance.DoSomething(() => concat.Length);
});

Here delegate parameter for DoAction captures the s variable and delegate parameter for DoSomething captures the concat parameter.
You can change the signature of DoAction and DoSomething methods so that these methods accept previously captured variables as parameters:

var s = ""something"";
someInstance.DoAction((o, sVal) => 
{
  var concat = sVal + o;
  anotherInstance.DoSomething(c => c.Length, concat);
}, s);

3. For LINQ queries use loop constructs or other methods that do not result in the creation of closures.
4. Do not extract captured variable, field or parameter to a variable because this way lambda captures extracted variable and it still forms a closure.";
      }

      // Large-object and small-object heap allocations share one catalogue of C# constructs that
      // allocate.
      if (issueType == IssueType.AllocationTopSoh || issueType == IssueType.AllocationLoh) return @"Examples when object allocation might happen:

Boxing cases:

struct Boxing {
  void M(string a) {
    object obj = 42;                // implicit conversion Int32 ~> Object
    string path = a + '/' + obj;    // implicit conversion Char ~> Object
    int code = this.GetHashCode();  // non-overriden virtual method call on struct
    string caseA = E.A.ToString();  // the same, virtual call
    IComparable comparable = E.A;   // valuetype conversion to interface type
    Action<string> action = this.M; // delegate from value type method
    Type type = this.GetType();     // GetType() call is always virtual
  }

  enum E { A, B, C }
}

Hidden allocations happening in C#:

class HeapAllocations {
  List<int> _xs = new List<int>();  // explicit object creation expressions
  int[] _ys = {1, 2, 3};            // allocation via array initializer syntax

  void M(params string[] args) {
    string c = args[0] + ""/"";       // string concatenation
    M(""abc"", ""def"");                // parameters array allocation
    M();                            // the same, hidden 'new string[0]'
    var xs = Enumerable.Range(0,1); // iterator method call
    var ys = from x in xs
             let y = x + 1          // anonymous type creation for 'let'
             select x + y;
  }

  void N(List<string> xs) {
    foreach (var s in xs) F(s);     // no allocations, value type enumerator

    IEnumerable<string> ys = xs;
    foreach (var s in ys) F(s);     // IEnumerator allocation in foreach
  }
                                    
  IEnumerable<string> IteratorBlock()
  {
    yield return ""string""; // iterator allocation
  }
}

Delegate instances allocation, ignoring cached delegates:

class Delegates {
  static void M(string s) {
    Action<string> method = M;    // non-cached delegate from method group
    Action lambda = () => M(""a""); // cached delegate from static lambda
    Action closure = () => M(s);  // non-cached lambda with closure 's'
  }

  void M<T>() {
    Action generic = () => { };    // non-cached, lambda in generic method
    Action closure = () => M<T>(); // non-cached, captures 'this' to closure
  }
}
                                    
Closure (""display classes"") creation points:
                                    
class Closures {
  IEnumerable<string> StupidExample(string str) {
    // <= hidden closure class allocation happens here
    if (str == null)
      return Enumerable.Empty<string>();

    if (str.Length == 0) {
      return Enumerable.Empty<string>();
    } else {
      // <= second hidden closure allocation (nested closure)
      int value = str.Count(x => x == '_');

      return Enumerable
        .Range(0, str.Length)
        .Select(count => // delegate instance allocation
          str.Substring(Math.Max(value, count)));
    }
  }
}";
      // Other types get an empty string; BuildSystemPrompt only asks for hints when HaveHints is
      // true, so this result is not appended there.
      return string.Empty;
    }

    /// <summary>
    /// Maps the issue type to the question put to the model. The SQL cases require the node to be
    /// the matching subclass and throw ArgumentException otherwise. Any type not listed throws
    /// NotSupportedException, which propagates out of BuildSystemPrompt and ends the ask before a
    /// chat is opened.
    /// </summary>
    private string GetIssueSpecificQuestion(IssueNode issueNode)
    {
      switch (issueNode.IssueType)
      {
        case IssueType.AllocationClosure:
          return DpaPrompts.ClosureAllocationRelatedQuestion;
        case IssueType.AllocationLoh:
        case IssueType.AllocationTopSoh: {
          // An allocation node can name the allocated type in the question; a plain IssueNode
          // falls back to a generic memory question.
          if (issueNode is AllocationIssueNode node) {
            return $"Why provided source code allocates such amount of '{node.AllocatedTypeFqn}' type? Is it possible " +
                   $"and how to resolve that?";
          }
          return $"Why provided source code allocates such amount of memory? How to resolve that?";
        }
        case IssueType.SqlCommandCount:
          if (!(issueNode is SqlCommandCountIssueNode commandCountIssueNode))
            throw new ArgumentException(
              "Sql issue was provided but it's type doesn't correspond to issue node");
          // string.Format inserts the node's SQL command text into the resource template.
          return string.Format(DpaPrompts.SqlCommandCountQuestion, commandCountIssueNode.CommandText);
        case IssueType.SqlRecordCount:
          if (!(issueNode is SqlRecordCountIssueNode recordCountIssueNode))
            throw new ArgumentException("Sql issue was provided but it's type doesn't correspond to issue node");
          return string.Format(DpaPrompts.SqlRecordCountQuestion, recordCountIssueNode.CommandText);
        case IssueType.SqlCommandDuration:
          if (!(issueNode is SqlCommandDurationIssueNode durationIssueNode))
            throw new ArgumentException("Sql issue was provided but it's type doesn't correspond to issue node");
          return string.Format(DpaPrompts.SqlCommandDurationQuestion, durationIssueNode.CommandText);
        case IssueType.SqlConnectionCount:
          // Connection-count issues use the command-count resource string directly, with no
          // string.Format call and no subclass check.
          return DpaPrompts.SqlCommandCountQuestion;
      }

      throw new NotSupportedException($"Issue type '{issueNode.IssueType}' is not supported");
    }

    /// <summary>
    /// Assembles the system prompt in a fixed order: header, optional code-marking note, role
    /// description, question format, task text, issue name and description with custom info, the
    /// stack frames, the question, optional hints, and the footer.
    /// </summary>
    private string BuildSystemPrompt(IssueNode selectedIssue, StackTrace stackTrace, IssueDetailsInfo details,
      StackFrame[] promptFrames, ModifiedRangeStorage rangeStorage)
    {
      var haveHints = HaveHints(selectedIssue.IssueType);
      var sb = new StringBuilder();
      sb.AppendLine(DpaPrompts.SystemPromptHeader);
      // The code-marking note is added only when some user-code frame has document positions. For
      // a frame with no sequence point the lifted comparison null > 0 is false, so that frame does
      // not count.
      if (stackTrace.StackFrames.Any(x => x.IsUserCode && x.SequencePoint?.DocumentPositions.Length > 0))
      {
        sb.AppendLine(DpaPrompts.PromptForCodeWithCodeMarkings);
      }

      // IssueEx.AppendIssueStackFrames writes the selected prompt frames after the "Stacktrace:"
      // label, using rangeStorage for the code ranges.
      IssueEx.AppendIssueStackFrames(sb.AppendLine()
          .AppendLine("You are the DPA (Dynamic Program Analysis) AI Assistant.\r\n" +
                      "DPA is a process that checks application for various issues related to:\r\n" +
                      "- Memory allocation  – closures and allocations to large and small object heaps (LOH and SOH).\r\n" +
                      "- Database usage  – long command execution times, large number of open connections, and others.\r\n" +
                      "- ASP requests - long handler/controller/view request execution times")
          .AppendLine().AppendLine(
            "You role as DPA AI Assistant is to provide an answer like one developer would have a conversation with another developer about given issue."
          )
        .AppendLine().AppendLine(DpaPrompts.BuildQuestionFormat(haveHints)).AppendLine()
        .AppendLine(
          "Your task is to analyze provided stacktrace with attached source code files and answer the question about provided issue.\r\n" +
          "For the stack trace analysis you have to read each stack frame and accumulate knowledge about source code to be able to answer the question about provided issue.\r\n" +
          "You have to precisely analyze provided source code and request additional files if you see that method implementation is missing."
        ).AppendLine().AppendLine("Issue description:")
        .AppendLine($"{selectedIssue.IssueType.PresentName()}: " +
                    $"{selectedIssue.IssueType.PresentDescription()}")
        .AppendLine(details.CustomInfo)
        .AppendLine().AppendLine("Stacktrace:"), promptFrames, rangeStorage, true
      ).AppendLine()
      .AppendLine("Question:")
      .AppendLine(GetIssueSpecificQuestion(selectedIssue)).AppendLine();

      // Only the allocation types get a hints section, which matches the hint wording chosen by
      // BuildQuestionFormat(haveHints).
      if (haveHints)
      {
        sb.AppendLine("Hints to resolve the issue:")
        .AppendLine(GetIssueSpecificHints(selectedIssue)).AppendLine();
      }

      sb.AppendLine(DpaPrompts.SystemPromptFooter);

      return sb.ToString();
    }

    /// <summary>
    /// Does the actual work once the input is checked and documents are committed. Usage is logged
    /// first, so it is counted even when no code is found later.
    /// </summary>
    private void AskInternal(IssueNode selectedIssue, ModifiedRangeStorage rangeStorage,
       IChatToolWindowHost chatToolWindowHost)
    {
      // log usage 
      myDpaAiUsagesCollector.LogUsage(selectedIssue.IssueType);

      var details = selectedIssue.GetDetailsInfo();
      var stackTrace = selectedIssue.StackTrace;
      // Returns the frames located in the code base, the files that hold their ranges, and a flag
      // that decides whether those frames alone are enough for the prompt.
      var (frames, rangeFiles, proceedWithFixArtifacts) =
        DpaAiAttachments.SelectCodeRanges(mySolution, stackTrace, myFqnNavigator, rangeStorage);
      
      var promptFrames = frames;
      // When the flag is false, the top frame is put in front so the prompt still shows where the
      // issue occurred. For example, frames [F3, F5] become [F0, F3, F5]. AskGuarded has already
      // returned for an empty stack trace, so index 0 exists.
      if (!proceedWithFixArtifacts)
      {
        promptFrames =
          (new[] {stackTrace.StackFrames[0]})
          .Concat(promptFrames) // don't need others, only those which are located in code base
          .ToArray();
      }
      
      // This builder holds only the short message shown in the chat (issue name, description,
      // custom info); the full prompt is sent separately as the system text.
      var sb = new StringBuilder();
      sb.AppendLine($"{selectedIssue.IssueType.PresentName()}: " +
                    $"{selectedIssue.IssueType.PresentDescription()}")
        .AppendLine(details.CustomInfo);

      var can = BuildSystemPrompt(selectedIssue, stackTrace, details, promptFrames, rangeStorage);
      // Tokens are counted on the whole system prompt, and the count is passed to the attachment
      // lookup together with the range files.
      var tokenCount =
        new GPTChatTokenCounter((TokenProfile)1).Count(can);
      var attachments = DpaAiAttachments.FindByStacktrace(rangeFiles, myCodeSetProvider, tokenCount);
      
      // With no attachments, the user sees a "code not found" message box, if the scope component
      // and its publisher exist, and no chat session is started.
      if (attachments.Length == 0)
      {
          SolutionEx.TryGetComponent<ISolutionScopeComponent>(mySolution)?.NotificationsPublisher?.ShowMessageBox(
          Strings.AiAssistant_CodeNotFoundTitle, Strings.AiAssistant_CodeNotFoundMsg); 
          return;
      }
      
      // Each attachment becomes a chat attachment made of its path and full text.
      var chatMessageAttachments = attachments.Select(x => new ChatMessageAttachment(x.Path, x.Text)).ToList();
      var result = new ChatMessageParameters(sb.ToString(), can, chatMessageAttachments);

      // Adds a data rule that exposes the first range file's source file under PSI's SOURCE_FILE
      // key to the context the chat window receives.
      IList<IDataRule> aiRules =
        DataRules.AddRule("DpaAi", PsiDataConstants.SOURCE_FILE, rangeFiles[0].SourceFile);
#pragma warning disable CS0618
      // The warning about the obsolete API is suppressed only around the Shell.Instance lookup.
      var actionManager = Shell.Instance.GetComponent<IActionManager>();
#pragma warning restore CS0618

      // This lifetime definition owns the data context. ContinueWith with default options runs
      // whether the session task succeeds, fails or is cancelled, and it ends the context on the
      // dispatcher thread, so the injected rule does not outlive the message.
      var dataCtxLtDef = new LifetimeDefinition();
      var ctx = actionManager.DataContexts.CreateWithDataRules(dataCtxLtDef.Lifetime, aiRules);
      chatToolWindowHost.ShowAndStartNewSessionAsync(this, ctx, result, true).ContinueWith(_ =>
      {
        // Let the LLM message get to the Chat Tool window before we Terminate the LifetimeDefinition containing the DataContext
        // This prevents any Context Actions from using the Data Rule we just injected (which will be a dead object)
        // though note the Chat Tool window shows the context actions is fetched when it's displayed, which is after the LLM message is displayed
        mySolution.Locks.Dispatcher.Invoke("DpaAiDataContextLifetimeTermination", dataCtxLtDef.Terminate);
      });
    }

    /// <summary>
    /// Returns silently for a null issue, a null range storage or an empty stack trace. If any PSI
    /// document is uncommitted, AskInternal is queued to run after all documents are committed;
    /// otherwise it runs at once.
    /// </summary>
    private void AskGuarded(IssueNode selectedIssue, ModifiedRangeStorage rangeStorage, 
      IChatToolWindowHost chatToolWindowHost)
    {
      if (selectedIssue == null || rangeStorage == null || selectedIssue.StackTrace.StackFrames.Length == 0)
      {
        return;
      }

      var psiFiles = mySolution.GetPsiServices().Files;
      
      if (!psiFiles.AllDocumentsAreCommitted)
      {
        psiFiles.ExecuteAfterCommitAllDocuments(() =>AskInternal(selectedIssue, rangeStorage, chatToolWindowHost), false);
        return;
      }
      
      AskInternal(selectedIssue, rangeStorage, chatToolWindowHost);
    }

    /// <summary>
    /// Public entry point. If the chat host is not ready, it only shows the window and returns, so
    /// the user has to trigger the action again. Otherwise AskGuarded runs inside the shell
    /// reentrancy guard: directly when the guard is already executing, or through a named Execute
    /// call when it is not.
    /// </summary>
    public void Ask(IssueNode selectedIssue, ModifiedRangeStorage rangeStorage)
    {
      var chatToolWindowHost = mySolution.GetComponent<IChatToolWindowHost>();
      // It's not obvious that user needs to wait for a while and click on the DPA button once again
      if (!chatToolWindowHost.IsReady)
      {
        chatToolWindowHost.Show();
        return;
      }

      if (myShellLocks.ReentrancyGuard.IsExecuting)
      {
        AskGuarded(selectedIssue, rangeStorage, chatToolWindowHost);
      }
      else
      {
        myShellLocks.ReentrancyGuard.Execute("DPA explain with AI action", () =>
        {
          AskGuarded(selectedIssue, rangeStorage, chatToolWindowHost);
        });
      }
    }
  }
}
