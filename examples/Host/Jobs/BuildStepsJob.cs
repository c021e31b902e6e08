// Plays the build engine for the plug-ins' build steps: runs them over a scratch folder and prints what each produced.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application.Eula;
using JetBrains.Application.BuildScript.Install.Launcher;
using JetBrains.Application.BuildScript.NuGetHelpers;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Build;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Storage;
using JetBrains.Util.Storage.Packages;

namespace Host.Jobs
{
  public class BuildStepsJob : IHostJob
  {
    /// <summary>The stack worker (013), whose build steps ship it with the IDE's backend.</summary>
    private static readonly System.Reflection.Assembly Worker = typeof(JetBrains.ClrStack.Worker.ClrStackWorkerMain).Assembly;

    /// <summary>The coverage plug-in (034), whose build steps bundle it with the IDE.</summary>
    private static readonly System.Reflection.Assembly Coverage = typeof(JetBrains.dotCover.EntryPoints.Rider.BuildScript.DotCoverRiderPluginProduct).Assembly;

    /// <summary>The DPA backend (040), whose build steps ship it with the DPA plug-ins.</summary>
    private static readonly System.Reflection.Assembly DpaBackend = typeof(JetBrains.DPA.Protocol.Backend.BuildScript.GenerateDepsJson).Assembly;

    private static readonly System.Reflection.Assembly[] Assemblies = ZonesJob.PlugIns.Append(Worker).Append(Coverage).Append(DpaBackend).ToArray();

    public string Name => "build-steps";

    public string Usage => "[scratch folder]: the plug-ins', the stack worker's and the DPA backend's build steps, each with the artifacts it produced";

    public int Run(string[] args)
    {
      var scratch = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "build-steps");
      Directory.CreateDirectory(scratch);
      using var definition = new LifetimeDefinition();
      var runner = Runner(definition.Lifetime, scratch);
      foreach (var (step, produced) in runner.Run())
      {
        Console.WriteLine($"{step.DeclaringType!.Name}.{step.Name}:");
        foreach (var artifact in produced) Console.WriteLine($"  {Describe(artifact)}");
      }
      return 0;
    }

    /// <summary>
    /// The plug-ins', the stack worker's and the DPA backend's subplatforms, built from sources, the scratch folder as the
    /// product's home (with the product icon, the worker's and the backend's runtime settings files and the backend's extra
    /// content the packaging takes from its sources), the build time, the licence agreement text and the native launcher generator.
    /// </summary>
    public static BuildStepRunner Runner(Lifetime lifetime, string scratch)
    {
      var clipart = Path.Combine(scratch, typeof(JetBrains.Rider.Product.BuildScript.RiderActivatorForBuild).Assembly.GetName().Name!, "Clipart");
      Directory.CreateDirectory(clipart);
      File.WriteAllText(Path.Combine(clipart, "Rider.ico"), "icon");
      var workerSettings = Directory.CreateDirectory(Path.Combine(scratch, Worker.GetName().Name!, "ClrStack.Worker")).FullName;
      foreach (var runtime in new[] { "windows", "netcore" })
        File.Copy(Path.ChangeExtension(Worker.Location, ".runtimeconfig.json"), Path.Combine(workerSettings, $"{Worker.GetName().Name}.{runtime}.runtimeconfig.json"), true);
      var backend = Directory.CreateDirectory(Path.Combine(scratch, DpaBackend.GetName().Name!)).FullName;
      foreach (var runtime in new[] { "", ".windows" })
        File.Copy(Path.ChangeExtension(DpaBackend.Location, ".runtimeconfig.json"), Path.Combine(backend, $"{DpaBackend.GetName().Name}{runtime}.runtimeconfig.json"), true);
      File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(backend, "VS.Backend", "Content")).FullName, "content.txt"), "extra content");
      var subplatforms = Assemblies.Select(a => new SubplatformOnSources(
        new SubplatformName(a == typeof(JetBrains.Rider.Plugins.Verse.ZoneMarker).Assembly
          ? JetBrains.Rider.Plugins.Verse.BuildScript.VerseInRiderProduct.ThisSubplatformName.RelativePath
          : a == typeof(JetBrains.DPA.Ide.RiderActivator.BuildScript.DPAInRiderProduct).Assembly
            ? JetBrains.DPA.Ide.RiderActivator.BuildScript.DPAInRiderProduct.ShippedWithRiderSubplatform.RelativePath
            : a == Coverage
              ? JetBrains.dotCover.EntryPoints.Rider.BuildScript.DotCoverRiderPluginProduct.ThisSubplatformName.RelativePath
              : (RelativePath)a.GetName().Name), new[] { a.GetName().Name! })).ToList();
      return new BuildStepRunner(lifetime, Assemblies, new object[]
      {
        FrontendParts(scratch), new RiderSdkLicenseAgreementArtifact("SDK licence agreement"), new BuildVersionSuffix(""), new TaskHost(),
        new AllAssembliesOnSources(subplatforms) { ProductHomeDir = FileSystemPath.Parse(scratch) }, new AllAssembliesOnEverything(subplatforms),
        new ProductHomeDirArtifact(FileSystemPath.Parse(scratch)), new BuiltOn(DateTime.UtcNow),
        new ToolboxSubscriptionAgreementArtifact("subscription agreement"), JetBrains.Util.Logging.Logger.GetLogger("build-steps"), new LauncherInstallHelper(),
      }.Concat(InputPackages(subplatforms)).ToArray());
    }

    /// <summary>
    /// The IDE frontend's built files, one folder per Windows processor: a file both share, and one of each processor's own.
    /// </summary>
    private static JetBrains.Rider.Product.Installer.RiderJavaPartLocation FrontendParts(string scratch)
    {
      FileSystemPath Folder(string processor)
      {
        var folder = Path.Combine(scratch, "frontend", processor);
        Directory.CreateDirectory(Path.Combine(folder, "lib"));
        File.WriteAllText(Path.Combine(folder, "lib", "app.jar"), "shared");
        File.WriteAllText(Path.Combine(folder, "launcher.exe"), processor + " launcher");
        return FileSystemPath.Parse(folder);
      }
      return new JetBrains.Rider.Product.Installer.RiderJavaPartLocation($"{Folder("x64")};{Folder("arm64")}");
    }

    private sealed class TaskHost : ITaskHost
    {
    }

    /// <summary>
    /// The build's input packages: each subplatform's package, depending on the packages of the platform's assemblies
    /// its assembly references, and those packages too.
    /// </summary>
    private static IEnumerable<InputPackage> InputPackages(IReadOnlyList<SubplatformOnSources> subplatforms)
    {
      static IJetNugetPackage Package(string id, IEnumerable<string> dependencies) =>
        new JetNugetPackage(new JetPackageIdentity(id, "1.0.0"), dependencies.ToList(), Array.Empty<ImmutableFileItem>());
      var references = Assemblies.Select(a => a.GetReferencedAssemblies().Select(r => r.Name!).Where(n => n.StartsWith("JetBrains.")).ToList()).ToList();
      return subplatforms.Select((s, i) => Package(AllAssembliesLocator.GetSubplatformPackageId(s.Name, "JetBrains"), references[i]))
        .Concat(references.SelectMany(r => r).Select(n => Package(n, Array.Empty<string>())))
        .GroupBy(p => p.Identity.Id).Select(g => new InputPackage(g.First()));
    }

    private static string Describe(object? value) => value switch
    {
      null => "null",
      string text when text.Length > 80 => $"{text[..80].ReplaceLineEndings(" ")}... ({text.Length} chars)",
      string or Enum or DateTime or SubplatformName or RelativePath or JetRuntimeId or JetPackageIdentity => value.ToString()!,
      _ when value.GetType().IsPrimitive => value.ToString()!,
      JetBrains.Util.Storage.ImmutableFileItem file => $"file {file.Origin} ({file.Bytes.Length} bytes)",
      System.Collections.IEnumerable items => $"[{string.Join(", ", items.Cast<object>().Select(Describe))}]",
      _ => $"{value.GetType().Name} {{ {string.Join(", ", value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
        .Select(p => (p.Name, Value: p.GetValue(value))).Concat(value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Select(f => (f.Name, Value: f.GetValue(value))))
        .Where(p => p.Value != null).Select(p => $"{p.Name} = {Describe(p.Value)}"))} }}"
    };
  }
}
