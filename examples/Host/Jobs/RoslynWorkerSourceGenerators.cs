// Plays the Roslyn worker's source generators: runs a generator over a project folder with Roslyn's generator driver whenever its files change, and reports each generated file added, modified or removed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Roslyn.Host.Models;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Host.Jobs
{
  /// <summary>
  /// Reports go to the signal on the given scheduler, while the polling and generator runs stay on
  /// a background thread of their own.
  /// </summary>
  public static class RoslynWorkerSourceGenerators
  {
    /// <summary>Polls the folder until the lifetime ends; reports on the scheduler.</summary>
    public static void Watch(Lifetime lifetime, string folder, Guid projectId, IScheduler scheduler, ISignal<RdSourceGeneratedFile> reports)
    {
      // The last generator output by hint name; only the poll thread reads or replaces it.
      var generated = new Dictionary<string, string>();
      // Starting from null makes the first pass always run.
      string? sources = null;
      new Thread(() =>
      {
        while (lifetime.IsAlive)
        {
          var files = Directory.GetFiles(folder, "*.cs").OrderBy(f => f).ToList();
          // All file texts joined by NUL, so an edit to any file, or an added or removed file,
          // changes this string.
          var current = string.Join("\0", files.Select(File.ReadAllText));
          if (current != sources)
          {
            sources = current;
            // No references are given; the generator reads only syntax.
            var compilation = CSharpCompilation.Create("App", files.Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), path: f)));
            var output = CSharpGeneratorDriver.Create(new TypeNamesGenerator()).RunGenerators(compilation).GetRunResult().Results
              .SelectMany(r => r.GeneratedSources).ToDictionary(s => s.HintName, s => s.SourceText.ToString());
            // A new hint name is Added, a changed text is Modified, and a name no longer produced
            // is Removed with empty content. For example, the first pass adds TypeNames.g.cs, and
            // adding a class Farewell then reports it as Modified.
            var changes = output.Where(o => !generated.TryGetValue(o.Key, out var old) || old != o.Value)
              .Select(o => (generated.ContainsKey(o.Key) ? RdSourceGeneratedFileKind.Modified : RdSourceGeneratedFileKind.Added, o.Key, o.Value))
              .Concat(generated.Keys.Where(name => !output.ContainsKey(name)).Select(name => (RdSourceGeneratedFileKind.Removed, name, ""))).ToList();
            // Replaced only after the diff, because the diff needs the previous output.
            generated = output;
            foreach (var (kind, name, content) in changes)
              scheduler.Queue(() => reports.Fire(new RdSourceGeneratedFile(kind, projectId, DocumentId(projectId, name), name, content, Encoding.UTF8.CodePage)));
          }
          // Checks every 300 ms; being a background thread, it does not keep the process alive.
          Thread.Sleep(300);
        }
      }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// MD5 of the project guid's text followed by the name gives exactly 16 bytes, so a file keeps
    /// the same id across passes.
    /// </summary>
    private static Guid DocumentId(Guid projectId, string name) => new(MD5.HashData(Encoding.UTF8.GetBytes(projectId + name)));

    /// <summary>Generates TypeNames.g.cs with the names of the project's classes.</summary>
    private sealed class TypeNamesGenerator : IIncrementalGenerator
    {
      public void Initialize(IncrementalGeneratorInitializationContext context)
      {
        // Collects the identifier of every class declaration, nested ones too. For example, App
        // and Greeter yield All = "App, Greeter", sorted.
        var names = context.SyntaxProvider.CreateSyntaxProvider((node, _) => node is ClassDeclarationSyntax, (c, _) => ((ClassDeclarationSyntax)c.Node).Identifier.Text).Collect();
        context.RegisterSourceOutput(names, (output, list) => output.AddSource("TypeNames.g.cs",
          $"internal static class TypeNames\n{{\n  public const string All = \"{string.Join(", ", list.OrderBy(n => n))}\";\n}}\n"));
      }
    }
  }
}
