// Plays the build engine for the plug-ins' build steps: runs them over a scratch folder and prints what each produced.
using System;
using System.IO;
using System.Linq;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Host.Jobs
{
  public class BuildStepsJob : IHostJob
  {
    public string Name => "build-steps";

    public string Usage => "[scratch folder]: the plug-ins' build steps, each with the artifacts it produced";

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
      foreach (var file in Directory.EnumerateFiles(scratch, "*", SearchOption.AllDirectories))
        Console.WriteLine($"file {Path.GetRelativePath(scratch, file)}: {File.ReadAllText(file)}");
      return 0;
    }

    /// <summary>The plug-ins' subplatforms, built from sources, and the scratch folder as the product's home.</summary>
    public static BuildStepRunner Runner(Lifetime lifetime, string scratch)
    {
      var subplatforms = ZonesJob.PlugIns.Select(a => new SubplatformOnSources(
        new SubplatformName(a == typeof(JetBrains.Rider.Plugins.Verse.ZoneMarker).Assembly
          ? JetBrains.Rider.Plugins.Verse.BuildScript.VerseInRiderProduct.ThisSubplatformName.RelativePath
          : (RelativePath)a.GetName().Name), new[] { a.GetName().Name! })).ToList();
      return new BuildStepRunner(lifetime, ZonesJob.PlugIns,
        new AllAssembliesOnSources(subplatforms), new AllAssembliesOnEverything(subplatforms),
        new ProductHomeDirArtifact(FileSystemPath.Parse(scratch)));
    }

    private static string Describe(object artifact) =>
      artifact.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false) || artifact.GetType().GetMethod("<Clone>$") != null
        ? artifact.ToString()!
        : $"{artifact.GetType().Name} {{ {string.Join(", ", artifact.GetType().GetProperties().Select(p => $"{p.Name} = {Value(p.GetValue(artifact))}"))} }}";

    private static string Value(object? value) => value switch
    {
      null => "null",
      string s => s,
      System.Collections.IEnumerable e => $"[{string.Join(", ", e.Cast<object>())}]",
      _ => value.ToString()!
    };
  }
}
