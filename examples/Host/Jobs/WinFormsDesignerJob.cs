// Plays the IDE's side of the WinForms designer: serves the protocol, starts the designer process under Mono, sends a
// form's CodeDom unit and what a person would do at the surface, and prints what the designer sends back.
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Host.Jobs
{
  /// <summary>
  /// Each step fires an action on the scheduler and then waits on the main thread for the matching
  /// event the designer sends back.
  /// </summary>
  public class WinFormsDesignerJob : IHostJob
  {
    /// <summary>
    /// The limit for each single wait on the event queue.
    /// </summary>
    private static readonly TimeSpan ourTimeout = TimeSpan.FromSeconds(60);

    public string Name => "winforms-designer";

    public string Usage => "<Form.cs> [image.png]: designs the form in the designer process (Mono, needs DISPLAY), edits it and prints the updates";

    public int Run(string[] args)
    {
      // One or two arguments, and the first must be an existing file.
      if (args.Length is < 1 or > 2 || !File.Exists(args[0]))
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      var formPath = Path.GetFullPath(args[0]);
      var unit = CSharpCodeDomReader.Read(File.ReadAllText(formPath));
      // The first type of the first namespace is taken as the form; its name is the target of the
      // surface actions below.
      var formName = unit.Namespaces[0].Types[0].Name;
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "IDE protocol");
      var server = new SocketWire.Server(lifetime, scheduler);
      var protocol = new Protocol("IDE", new Serializers(), new Identities(IdKind.Server), scheduler, server, lifetime);
      // Filled by handlers on the scheduler thread and drained by Wait on the main thread; each
      // entry starts with a prefix naming its kind.
      var events = new BlockingCollection<string>();
      // Set on the scheduler thread; later actions read it only through the same scheduler, which
      // runs them in order, so they see it set.
      WinFormsProcessModel model = null!;
      scheduler.Queue(() =>
      {
        model = new WinFormsProcessModel(lifetime, protocol);
        model.ProcessInitialized.Advise(lifetime, _ => events.Add("initialized"));
        model.AddProjectResourceItem.Advise(lifetime, r => events.Add($"project resource added: {r}"));
      });

      // Started after the handlers are queued.
      using var designer = StartDesigner(server.Port);
      Console.WriteLine($"Designer process {designer.Id} started, protocol server on 127.0.0.1:{server.Port}");
      // Environment and designers are sent only after the process reports it is initialized.
      Wait(events, "initialized");

      var projectFolder = Path.GetDirectoryName(formPath)!;
      // Serializes the unit and registers the designer on the scheduler, then returns at once
      // without waiting for it to load.
      DesignerModel Open(CodeCompileUnit codeUnit)
      {
        var designerModel = new DesignerModel(ToJson(codeUnit), new string[0], new string[0], new string[0], new DesignerResourceFile[0]);
        scheduler.Queue(() =>
        {
          // A null update is recorded as "no update", which Wait also accepts when waiting for
          // "update".
          designerModel.UpdateDesignerInfo.Advise(lifetime, update => events.Add(update == null ? "no update" : "update:\n" + Print(update)));
          designerModel.ErrorMessage.Advise(lifetime, error => { if (error != null) events.Add($"error: {error.Message}"); });
          designerModel.DesignerState.Advise(lifetime, state => Console.WriteLine($"Designer state: {state}"));
          model.ActiveDesigners.Add(designerModel);
        });
        return designerModel;
      }

      // One project resource: Properties/Resources.resx with no entries, named after the form's
      // namespace plus ".Properties.Resources".
      scheduler.Queue(() => model.Environment.Value = new WinFormsDesignerEnvironmentModel(new FilePath[0], new FilePath[0], DesignerMode.WinForms,
        new FilePath(projectFolder, false), new[] { new ProjectResourceInfo(Encoding.UTF8.GetBytes(EmptyResx), "Properties/Resources.resx", unit.Namespaces[0].Name + ".Properties.Resources") }));

      Console.WriteLine("== Load");
      var form = Open(unit);
      Fire(scheduler, () => form.RequestUpdate.Fire(true));
      Console.WriteLine(Wait(events, "update"));

      Console.WriteLine("== Edit: a Label from the toolbox onto the form");
      // The toolbox item is selected first, and then the add is forced onto the form by name; the
      // single scheduler keeps the two in order.
      Fire(scheduler, () => form.SelectedToolboxItem.Value = "System.Windows.Forms.Label");
      Fire(scheduler, () => form.TestModel.ForceAddElementToSurface.Fire(formName));
      Console.WriteLine(Wait(events, "update"));

      if (args.Length > 1)
      {
        Console.WriteLine("== Resources: an image as the form's background");
        // The image is added as a global resource; a new update is then requested so its resources
        // show in the printout.
        Fire(scheduler, () => form.TestModel.ForceGenerateGlobalResource.Fire(new TestResourceGenerationInfo(formName, new TestResource(new FilePath(Path.GetFullPath(args[1]), false)))));
        Console.WriteLine(Wait(events, "project resource added"));
        Fire(scheduler, () => form.RequestUpdate.Fire(true));
        Console.WriteLine(Wait(events, "update"));
      }

      Console.WriteLine("== Errors: a control of an unknown type");
      // A second parse, so the form loaded above keeps its own unit; Single below requires the
      // form to have exactly one method.
      var broken = CSharpCodeDomReader.Read(File.ReadAllText(formPath));
      // Its InitializeComponent adds only the unknown control: a failed load's controls would be finalized at Mono's exit, where a TextBox's fails.
      var statements = broken.Namespaces[0].Types[0].Members.OfType<CodeMemberMethod>().Single().Statements;
      // The method body is replaced by a single this.Controls.Add(new Acme.Controls.FancyBox()), a
      // type none of the references holds.
      statements.Clear();
      statements.Add(new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "Controls"), "Add", new CodeObjectCreateExpression("Acme.Controls.FancyBox")));
      // This opens as a second designer; the first one stays in ActiveDesigners.
      Open(broken);
      Console.WriteLine(Wait(events, "error"));

      // The process gets 10 s to exit after ExitProcess.
      Fire(scheduler, () => model.ExitProcess.Fire());
      Console.WriteLine(designer.WaitForExit(10_000) ? $"Designer exited with {designer.ExitCode}" : "Designer did not exit");
      return 0;
    }

    /// <summary>The designer process in headless mode on the IDE's protocol port; on the given X display, else on DISPLAY.</summary>
    public static Process StartDesigner(int port, string? display = null)
    {
      var exe = DesignerExe();
      // UseShellExecute must be false for the environment changes below to reach the process.
      var startInfo = new ProcessStartInfo("mono", $"\"{exe}\" {port}") { UseShellExecute = false };
      // Without a display, the process inherits this one's DISPLAY.
      if (display != null) startInfo.Environment["DISPLAY"] = display;
      startInfo.Environment["WINFORMS_DESIGNER_HEADLESS_MODE"] = "1";
      startInfo.Environment["WINFORMS_DESIGNER_UNEMBEDDING_MODE"] = "1";
      startInfo.Environment["WINFORMS_DESIGNER_PARENT_PROCESS_PID"] = Environment.ProcessId.ToString();
      return Process.Start(startInfo)!;
    }

    /// <summary>The designer program as built beside this one (WINFORMS_DESIGNER_EXE points elsewhere).</summary>
    public static string DesignerExe()
    {
      if (Environment.GetEnvironmentVariable("WINFORMS_DESIGNER_EXE") is { Length: > 0 } exe)
        return exe;
      // The configuration is the name of the base directory's parent; for example,
      // .../bin/Debug/net8.0/ gives Debug. The loop then checks each ancestor of the base
      // directory, up to the root, for that project's net48 output.
      var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
      for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
      {
        var part = Path.Combine(dir.FullName, "004_JetBrainsReSharperFeaturesWinFor", "bin", configuration, "net48", "JetBrains.ReSharper.Features.WinForms.Designer.External.Core.exe");
        if (File.Exists(part))
          return part;
      }
      // Reached only when no ancestor holds the program.
      throw new FileNotFoundException("The designer program is not built; build 004_JetBrainsReSharperFeaturesWinFor first");
    }

    /// <summary>
    /// This only queues the action and returns before it runs; Wait is what synchronizes.
    /// </summary>
    private static void Fire(IScheduler scheduler, Action action) => scheduler.Queue(action);

    private static string Wait(BlockingCollection<string> events, string prefix)
    {
      // Events are taken in order, and those without the prefix are printed and dropped; each take
      // waits up to the timeout, so the whole wait can run longer while other events keep
      // arriving.
      while (events.TryTake(out var e, ourTimeout))
        if (e.StartsWith(prefix) || prefix == "update" && e == "no update")
          return e;
        else
          Console.WriteLine($"(skipped {e})");
      throw new TimeoutException($"No {prefix} from the designer in {ourTimeout.TotalSeconds} s");
    }

    /// <summary>
    /// With TypeNameHandling, Fields may come as an object with a $values array, which is unwrapped
    /// here. Resource names are cut from the resx text: `&lt;data name="$this.BackgroundImage"`
    /// gives $this.BackgroundImage, and null resources print nothing.
    /// </summary>
    private static string Print(DesignerStructureUpdate update) =>
      $"InitializeComponent:\n{update.InitializeComponent}\nFields: {string.Join(", ", (JToken.Parse(update.Fields) is var fields && fields["$values"] is { } values ? values : fields).Select(f => $"{f["Name"]} ({f["Type"]?["BaseType"]})"))}\n" +
      $"Resources: {string.Join(", ", (update.Resources ?? new DesignerResourceFile[0]).Select(r => $"'{r.Culture}' ({r.FileText.Length} bytes{(Encoding.UTF8.GetString(r.FileText) is var text && text.Contains("<data name=") ? ": " + string.Join(", ", text.Split("<data name=\"").Skip(1).Select(d => d.Split('"')[0])) : "")})"))}\n" +
      $"Changed: {update.ChangedElements}";

    /// <summary>The unit as the designer reads it: JSON with .NET Framework type names.</summary>
    public static string ToJson(CodeCompileUnit unit) => JsonConvert.SerializeObject(unit, Json);

    /// <summary>
    /// Every object is written with its $type, and the binder decides which assembly name goes into
    /// it.
    /// </summary>
    private static readonly JsonSerializerSettings Json = new() { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new FrameworkBinder() };

    /// <summary>Names CodeDom and collection types by the .NET Framework assemblies that hold them.</summary>
    private sealed class FrameworkBinder : DefaultSerializationBinder
    {
      /// <summary>
      /// CodeDom and specialized collection types are named as in System, and core library and
      /// System.Collections types as in mscorlib. For example, CodeTypeDeclaration becomes
      /// "System.CodeDom.CodeTypeDeclaration, System".
      /// </summary>
      public override void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
      {
        base.BindToName(serializedType, out assemblyName, out typeName);
        if (serializedType.Namespace is "System.CodeDom" or "System.Collections.Specialized") assemblyName = "System";
        else if (serializedType.Assembly == typeof(object).Assembly || serializedType.Namespace == "System.Collections") assemblyName = "mscorlib";
      }

      /// <summary>
      /// The reverse direction: for those two assembly names, the type is found by its name alone
      /// in the current runtime, and a missing type throws.
      /// </summary>
      public override Type BindToType(string? assemblyName, string typeName) =>
        assemblyName is "System" or "mscorlib" ? Type.GetType(typeName, true)! : base.BindToType(assemblyName, typeName);
    }

    /// <summary>
    /// Only resx headers, with no data entries.
    /// </summary>
    private const string EmptyResx = "<?xml version=\"1.0\" encoding=\"utf-8\"?><root><resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>" +
      "<resheader name=\"version\"><value>2.0</value></resheader><resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>" +
      "<resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader></root>";
  }
}
