/*
 * Holds the fixed English text used to build prompts for a language-model assistant about dynamic
 * program analysis issues. This covers a role description, task instructions, hint blocks for
 * closure and small-object-heap allocations, per-issue question templates, and a system prompt
 * header and footer. Hint texts, plain questions and instruction blocks are constants, while the
 * markers and the interpolated texts are static readonly fields whose initializers read earlier
 * fields, so their declaration order matters. Several templates keep a literal {0} placeholder for
 * composite formatting. BuildQuestionFormat, the one method, decides whether the announced list of
 * inputs includes a fourth item for hints.
 */
using System;

namespace JetBrains.DPA.Ide.AI.Actions
{
  /// <summary>
  /// DPA related prompts.
  /// </summary>
  internal static class DpaPrompts 
  {
    #region Closure Related
    
    /// <summary>
    /// Step-by-step remediation text for closure allocations. Each example pairs a capturing lambda
    /// with a rewrite that passes the captured value in as an argument. The closing step warns that
    /// copying a captured value into another local still leaves a closure, so that advice must stay
    /// if the examples are edited.
    /// </summary>
    public const string ClosureAllocationHints = """
      Let's think step by step.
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
      var s = "something";
      someInstance.DoAction(() => s.ToString());

      You can change the signature of the DoAction method so that the method accepts previously captured variable as a parameter: 

      var s = "something";
      someInstance.DoAction(x => x.ToString(), s);
      
      this way DoAction receives the s variable as a parameter and passes this invokes lambda expression with given parameter.

      Example #3. You have a nested closures:
      var s = "something";
      someInstance.DoAction(o => 
      {
        var concat = s + o;
        anotherInstance.DoSomething(() => concat.Length);
      });

      Here delegate parameter for DoAction captures the s variable and delegate parameter for DoSomething captures the concat parameter.
      You can change the signature of DoAction and DoSomething methods so that these methods accept previously captured variables as parameters:

      var s = "something";
      someInstance.DoAction((o, sVal) => 
      {
        var concat = sVal + o;
        anotherInstance.DoSomething(c => c.Length, concat);
      }, s);

      3. For LINQ queries use loop constructs or other methods that do not result in the creation of closures.
      4. Do not extract captured variable, field or parameter to a variable because this way lambda captures extracted variable and it still forms a closure.
      """;

    /// <summary>
    /// Reference catalogue of C# constructs that allocate: boxing, hidden heap allocations,
    /// non-cached delegates and closure creation points. Unlike the closure hints it gives no
    /// fixing steps, only annotated examples. It is a raw literal, so its braces are plain text and
    /// never act as format placeholders.
    /// </summary>
    public const string SohLogAllocationHints = """
      Examples when object allocation might happen:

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
          string c = args[0] + "/";       // string concatenation
          M("abc", "def");                // parameters array allocation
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
          yield return "string"; // iterator allocation
        }
      }

      Delegate instances allocation, ignoring cached delegates:

      class Delegates {
        static void M(string s) {
          Action<string> method = M;    // non-cached delegate from method group
          Action lambda = () => M("a"); // cached delegate from static lambda
          Action closure = () => M(s);  // non-cached lambda with closure 's'
        }

        void M<T>() {
          Action generic = () => { };    // non-cached, lambda in generic method
          Action closure = () => M<T>(); // non-cached, captures 'this' to closure
        }
      }
                                          
      Closure ("display classes") creation points:
                                          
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
      }
      """;
    #endregion
    #region Question setup

    public const string GeneralAllocationQuestion = "Why provided source code allocates such amount of memory? How to resolve that?";
    /// <summary>
    /// Unlike its neighbours, this question holds a {0} placeholder. It must be formatted before
    /// use, and the value shown appears quoted as the allocated type.
    /// </summary>
    public const string SohLohAllocationQuestion = "Why provided source code allocates such amount of '{0}' type? Is it possible and how to resolve that?";
    /// <summary>
    /// Has no placeholder, unlike the SQL command templates further down, which take the command
    /// text through {0}.
    /// </summary>
    public const string SqlConnectionCountQuestion = "Why provided source code creates many simultaneous database connections? How to resolve that?";
    /// <summary>
    /// Raw string literal whose lines start at the column of the closing quotes, so none of the
    /// source indentation ends up in the value.
    /// </summary>
    public const string YouAreTheDpa =
    """
    You are the DPA (Dynamic Program Analysis) AI Assistant.
    DPA is a process that checks application for various issues related to:
    - Memory allocation  – closures and allocations to large and small object heaps (LOH and SOH).
    - Database usage  – long command execution times, large number of open connections, and others.
    - ASP requests - long handler/controller/view request execution times

    You role as DPA AI Assistant is to provide an answer like one developer would have a conversation with another developer about given issue.
    """;

    /// <summary>
    /// Private, so it reaches callers only through BuildQuestionFormat. It lists three numbered
    /// inputs for the hints item to continue.
    /// </summary>
    private const string IssueInformation =
      """
      You will be provided with:
      1) Issue description
      2) Stack trace of code execution
      3) Question about the given issue
      """;
    
    /// <summary>
    /// Numbered 4 so that, appended after IssueInformation, it extends the same list.
    /// </summary>
    private const string InfoContainsHintsToResolveAnIssue =
      """
      4) Hints to resolve provided issue
      """;
      
    /// <summary>
    /// Returns the text announcing which inputs the model will receive. With haveHints false it is
    /// the three-item list alone; with true the fourth hints item follows on a new line.
    /// </summary>
    public static string BuildQuestionFormat(bool haveHints)
    { 
      // A raw string literal ends without a trailing newline, so the explicit \r\n is what puts
      // "4)" on its own line instead of after "Question about the given issue".
      if (haveHints)
        return $"{IssueInformation}\r\n{InfoContainsHintsToResolveAnIssue}";
      else
        return IssueInformation;
    }

    public const string WhatShouldLlmDo =
    """
    Your task is to analyze provided stacktrace with attached source code files and answer the question about provided issue.
    For the stack trace analysis you have to read each stack frame and accumulate knowledge about source code to be able to answer the question about provided issue.
    You have to precisely analyze provided source code and request additional files if you see that method implementation is missing.
    """;

    public static readonly string IssueStartsHereMark = "/* ISSUE_STARTS_HERE */";
    public static readonly string IssueEndsHereMark = "/* ISSUE_ENDS_HERE */";
    /// <summary>
    /// Bare tokens shared by the closure marks, the closure question and both system prompt parts.
    /// Every prompt that names them stays in step with the actual marks.
    /// </summary>
    public static readonly string ClosureStartsHere = "CLOSURE_STARTS_HERE";
    public static readonly string ClosureEndsHere = "CLOSURE_ENDS_HERE";
    public static readonly string ClosureStartsHereMark = $"/* {ClosureStartsHere}. Captured objects: {{0}} */";
    public static readonly string ClosureEndsHereMark = $"/* {ClosureEndsHere} */";
    public static readonly string CapturedObjectStartsHereMark = "/* CAPTURED OBJECT STARTS HERE */";
    public static readonly string CapturedObjectEndsHereMark = "/* CAPTURED OBJECT ENDS HERE */";
    /// <summary>
    /// Refers to the closure marks by their bare tokens. The model is asked to list only the marked
    /// closures and to leave others alone.
    /// </summary>
    public static readonly string ClosureAllocationRelatedQuestion =
      $"""
      How to refactor provided code to get rid of closures that are marked with {ClosureStartsHere} and {ClosureEndsHere}? Markers also include captured objects.
      Please provide a solution that avoids usage of lambda expressions or LINQ queries that capture these variables, fields or method parameters that may form a closure.
      First of all enumerate closures that are marked with {ClosureStartsHere} and {ClosureEndsHere} and then provide a solution for each of these closures. Ignore any other potential closures in the code that are not within these markers.
      """;

    /// <summary>
    /// Here too {{0}} becomes a literal {0} for the SQL text. Environment.NewLine depends on the
    /// platform ("\r\n" on Windows, "\n" elsewhere), surrounded by spaces, unlike the fixed \r\n in
    /// BuildQuestionFormat.
    /// </summary>
    public static readonly string SqlCommandCountQuestion = $"SQL Command: {{0}} {Environment.NewLine} Why provided source code executes such number of SQL commands? How to resolve that?";
    public static readonly string SqlRecordCountQuestion = $"SQL Command: {{0}} {Environment.NewLine} What are potential reasons for such such amount of records returned by given SQL query? How to resolve that if possible?";
    public static readonly string SqlCommandDurationQuestion = $"SQL Command: {{0}} {Environment.NewLine} Why provided SQL command execution takes given time? How to resolve that if possible?";
    
    /// <summary>
    /// Instructs the model to fetch missing source through its provided functions before answering
    /// and without mentioning them. It also names the closure tokens so the marked code is
    /// understood.
    /// </summary>
    public static readonly string SystemPromptHeader =
      $"""
      You MUST NOT advise to use provided functions.
      Do not mention that you are going to use provided functions.
      You don't need a user permission to use provided function.
      Please note that attached code is not provided in full, which means that some members, declarations or code blocks might be missing. Use provided functions immediately to get additional source code.
      You are allowed to use provided functions multiple times in order to get all required missing source code.
      Code containing closures is marked with '{ClosureStartsHere}' and '{ClosureEndsHere}'.
      Answer without making assumptions based on method names.
      You have to get all required source code BEFORE giving an answer.
      Do not request source code in the middle of your answer.
      If provided functions don't return any files - it means that source code is not available and you have to proceed further and should not mention that function didn't return any files.
      Do not print function call arguments in your response.
      """;
    /// <summary>
    /// Uses the full issue marks, comment delimiters included, so the model matches them exactly as
    /// they appear in the code.
    /// </summary>
    public static readonly string PromptForCodeWithCodeMarkings = $"Issue related code is marked with '{IssueStartsHereMark}' and '{IssueEndsHereMark}'.";
    /// <summary>
    /// The raw literal opens with an empty line, so its value begins with a newline and stays
    /// separated from whatever text precedes it. It asks the model to drop both kinds of markers
    /// from its answer.
    /// </summary>
    public static readonly string SystemPromptFooter =
      $"""

      Please omit {IssueStartsHereMark} and {IssueEndsHereMark} commentaries in your answer.
      Please omit {ClosureStartsHere} and {ClosureEndsHere} commentaries in your answer.
      Be very specific and write only the text to the point.
      Before giving an answer please review it first.
      If it's not possible to resolve given issue then just give common considerations that might help user to resolve the issue.
      Let's think step by step.
      """;
    #endregion
  }
}
