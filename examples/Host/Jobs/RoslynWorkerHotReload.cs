// Plays the Roslyn worker's hot reload: compiles a project folder with Roslyn, builds edit-and-continue deltas of edited method bodies, rejects other edits as rude, and sends deltas to a process's agent pipe.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;
using JetBrains.Roslyn.Common.Models;
using JetBrains.Roslyn.Host.Models;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;

namespace Host.Jobs
{
  public class RoslynWorkerHotReload
  {
    /// <summary>
    /// Folder whose top-level *.cs files make up the project; it is read again on every delta
    /// build, so edits on disk are what a delta picks up.
    /// </summary>
    private readonly string myFolder;
    /// <summary>
    /// Stamped on every diagnostic sent back, so the IDE can tell which project it belongs to.
    /// </summary>
    private readonly Guid myProjectGuid;
    /// <summary>
    /// Built deltas by build id, kept so the IDE can fetch or apply them later; nothing is removed,
    /// so ids run 1, 2, 3 and the next id is Count + 1.
    /// </summary>
    private readonly Dictionary<int, RdHotReloadDelta> myDeltas = new Dictionary<int, RdHotReloadDelta>();
    /// <summary>
    /// The generation the last delta was built from; each build compares the files on disk against
    /// its syntax trees by path.
    /// </summary>
    private CSharpCompilation myCompilation;
    /// <summary>
    /// Null when the first compile failed; then a build with method edits and no errors ends as
    /// ChangesNotCompiled instead of emitting.
    /// </summary>
    private EmitBaseline? myBaseline;

    public RoslynWorkerHotReload(string folder, Guid projectGuid)
    {
      myFolder = folder;
      myProjectGuid = projectGuid;
      // Only two references are used: the core library and System.Runtime.dll from the same
      // runtime directory, so code that needs any other assembly gets compile errors.
      var runtime = Path.GetDirectoryName(typeof(object).Assembly.Location)!;
      var references = new[] { typeof(object).Assembly.Location, Path.Combine(runtime, "System.Runtime.dll") }.Select(p => MetadataReference.CreateFromFile(p));
      myCompilation = CSharpCompilation.Create("App", Sources(), references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
      using var image = new MemoryStream();
      using var pdb = new MemoryStream();
      // The image is kept in memory only to build the generation-0 baseline; the two providers
      // return default, so the baseline has no original debug information or local signatures.
      var emitted = myCompilation.Emit(image, pdb, options: new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb));
      // A project that doesn't compile has no baseline: its errors come back with each delta built.
      myBaseline = emitted.Success ? EmitBaseline.CreateInitialBaseline(myCompilation, ModuleMetadata.CreateFromImage(image.ToArray()), _ => default, _ => default, true) : null;
    }

    /// <summary>A hot reload session: a running process is prepared through its agent's pipe, then its deltas are built and sent there.</summary>
    public RdHotReloadSessionModel StartSession()
    {
      // Nothing here runs until the IDE calls PrepareRuntimeHotReload on the returned model.
      var session = new RdHotReloadSessionModel();
      session.PrepareRuntimeHotReload.Set((lifetime, arg) =>
      {
        // The pipe name comes from the IDE and belongs to the agent in the running process; "." is
        // the local machine.
        var pipe = new NamedPipeClientStream(".", arg.NamePipe, PipeDirection.InOut);
        try
        {
          // Waits at most 5000 ms for the agent.
          pipe.Connect(5000);
        }
        catch (Exception e) when (e is TimeoutException or IOException)
        {
          // A failed connection is returned as a successful task carrying the Failed state, so the
          // IDE gets a result rather than an exception.
          return RdTask.Successful(new RdPrepareRuntimeHotReloadResult(HotReloadAgentConnectionState.Failed, 0));
        }
        // One reader serves the whole session, so the agent's first Int32 and every later reply
        // from Apply are read in order from the same stream.
        var agent = new BinaryReader(pipe);
        var result = new RdPrepareRuntimeHotReloadResult(HotReloadAgentConnectionState.Success, agent.ReadInt32());
        // The pipe stays open between prepare and start; it is disposed only when the service's
        // lifetime ends.
        result.StartRuntimeHotReloadService.Set((serviceLifetime, _) =>
        {
          var service = new RdRuntimeHotReloadService();
          // The build takes no input from the call; it reads the folder from disk.
          service.BuildDelta.Set((_, _) => RdTask.Successful(BuildDelta()));
          // Answers with a list of zero or one delta, empty for an id that was never built.
          service.GetHotReloadDelta.Set((_, buildId) => RdTask.Successful(myDeltas.TryGetValue(buildId, out var delta) ? new List<RdHotReloadDelta> { delta } : new List<RdHotReloadDelta>()));
          service.ApplyHotReloadDelta.Set((_, buildId) => RdTask.Successful(Apply(pipe, agent, buildId)));
          serviceLifetime.OnTermination(pipe);
          return RdTask.Successful(service);
        });
        return RdTask.Successful(result);
      });
      return session;
    }

    /// <summary>
    /// Sorting by path keeps tree order stable, and each tree keeps its path, which is how
    /// BuildDelta matches new trees to old ones; the encoding is set because emitting a PDB needs
    /// source text with a known encoding.
    /// </summary>
    private IEnumerable<SyntaxTree> Sources() =>
      Directory.GetFiles(myFolder, "*.cs").OrderBy(f => f).Select(f => CSharpSyntaxTree.ParseText(Microsoft.CodeAnalysis.Text.SourceText.From(File.ReadAllText(f), System.Text.Encoding.UTF8), path: f));

    /// <summary>Edits of method bodies become a delta; errors, and edits that add, drop or change members (rude edits), are reported as diagnostics.</summary>
    private RdHotReloadBuildDeltaResult BuildDelta()
    {
      // A file counts as changed when its full text differs from the tree with the same path in
      // the last generation.
      var changed = Sources().Where(tree => myCompilation.SyntaxTrees.First(old => old.FilePath == tree.FilePath).ToString() != tree.ToString()).ToList();
      // No changed file means no diagnostics and no build id.
      if (changed.Count == 0) return new RdHotReloadBuildDeltaResult(RdHotReloadBuildRoslynDeltaResultKind.NoChangesFound, null, null);
      // The changed trees go into a new compilation; myCompilation stays as it is until a delta is
      // emitted.
      var compilation = changed.Aggregate(myCompilation, (c, tree) => c.ReplaceSyntaxTree(c.SyntaxTrees.First(old => old.FilePath == tree.FilePath), tree));
      // Only errors are kept, and they don't stop the rude-edit checks below, so compile errors
      // and rude edits come back together.
      var diagnostics = compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(Diagnostic).ToList();
      var edits = new List<SemanticEdit>();
      foreach (var tree in changed)
      {
        // Members are keyed by display string, so a signature change reads as a removal plus an
        // addition. For example, renaming Run() to Go() yields a rude diagnostic for "App.Go()"
        // and another for "App.Run()".
        var oldMembers = Members(myCompilation, myCompilation.SyntaxTrees.First(old => old.FilePath == tree.FilePath));
        var newMembers = Members(compilation, tree);
        foreach (var (name, symbol) in newMembers.Where(m => !oldMembers.ContainsKey(m.Key)))
          diagnostics.Add(Rude(symbol.Locations[0], $"Adding or changing '{name}' needs a restart"));
        foreach (var name in oldMembers.Keys.Where(name => !newMembers.ContainsKey(name)))
          diagnostics.Add(Rude(tree.GetRoot().GetLocation(), $"Removing or changing '{name}' needs a restart"));
        // Only methods found under the same key whose declaration text differs become updates. For
        // example, changing { A(); } to { B(); } in App.Run() yields one Update edit.
        edits.AddRange(newMembers.Where(m => m.Value is IMethodSymbol && oldMembers.TryGetValue(m.Key, out var old) && Body(old) != Body(m.Value))
          .Select(m => new SemanticEdit(SemanticEditKind.Update, oldMembers[m.Key], m.Value, null, null, default)));
      }
      // Any diagnostic blocks the delta and leaves the generation untouched, so the next build is
      // again compared with the same old files.
      if (diagnostics.Count > 0) return new RdHotReloadBuildDeltaResult(RdHotReloadBuildRoslynDeltaResultKind.CompilationError, diagnostics, null);
      // Edits can be empty when only non-method text inside kept members changed, such as a field
      // initializer.
      if (edits.Count == 0 || myBaseline == null) return new RdHotReloadBuildDeltaResult(RdHotReloadBuildRoslynDeltaResultKind.ChangesNotCompiled, null, null);

      using var metadata = new MemoryStream();
      using var il = new MemoryStream();
      using var pdb = new MemoryStream();
      // The predicate marks no symbol as added, which matches the rule above that rejects every
      // added member.
      var emitted = compilation.EmitDifference(myBaseline, edits, _ => false, metadata, il, pdb);
      if (!emitted.Success)
        return new RdHotReloadBuildDeltaResult(RdHotReloadBuildRoslynDeltaResultKind.CompilationError, emitted.Diagnostics.Select(Diagnostic).ToList(), null);
      // Compilation and baseline only advance together on success, so the next delta is emitted
      // against this generation.
      myCompilation = compilation;
      myBaseline = emitted.Baseline!;
      // For example, after two deltas Count is 2 and this build gets id 3.
      var buildId = myDeltas.Count + 1;
      // The module id is read from the baseline's original metadata, so every delta names the same
      // generation-0 module; changed types go as metadata tokens.
      myDeltas[buildId] = new RdHotReloadDelta(myBaseline.OriginalMetadata.GetModuleVersionId(), metadata.ToArray(), il.ToArray(), pdb.ToArray(),
        emitted.ChangedTypes.Select(t => MetadataTokens.GetToken(t)).ToList(), new List<string> { "Baseline" });
      return new RdHotReloadBuildDeltaResult(RdHotReloadBuildRoslynDeltaResultKind.Success, null, buildId);
    }

    /// <summary>Sends the delta to the agent, which answers with an empty line when applied, else with its message.</summary>
    private RdApplyDeltaResult Apply(Stream pipe, BinaryReader agent, int buildId)
    {
      // An unknown id writes nothing to the pipe.
      if (!myDeltas.TryGetValue(buildId, out var delta))
        return new RdApplyDeltaResult(new List<RdApplyDeltaDiagnostic> { new RdApplyDeltaDiagnostic("App", $"No delta was built with id {buildId}") });
      // The writer is not disposed, because disposing it would also close the pipe the session
      // keeps using.
      var writer = new BinaryWriter(pipe);
      // Wire format: the 16 bytes of the module id, then metadata, IL and PDB, each as an Int32
      // length followed by its bytes. For example, 200 bytes of metadata are sent as 200 and then
      // the 200 bytes.
      writer.Write(delta.ModuleId.ToByteArray());
      foreach (var part in new[] { delta.MetadataDelta, delta.IlDelta, delta.PdbDelta })
      {
        writer.Write(part.Length);
        writer.Write(part);
      }
      // Flush before reading, or the agent may never see the delta and ReadString would block.
      writer.Flush();
      var message = agent.ReadString();
      // An empty reply means applied with no diagnostics.
      return new RdApplyDeltaResult(message.Length == 0 ? new List<RdApplyDeltaDiagnostic>() : new List<RdApplyDeltaDiagnostic> { new RdApplyDeltaDiagnostic("App", message) });
    }

    /// <summary>
    /// Every member declaration in the tree, including types and nested members, mapped by display
    /// string; overloads differ by their parameters, and grouping keeps the first symbol when a
    /// name repeats.
    /// </summary>
    private static Dictionary<string, ISymbol> Members(Compilation compilation, SyntaxTree tree)
    {
      var model = compilation.GetSemanticModel(tree);
      return tree.GetRoot().DescendantNodes().Where(n => n is Microsoft.CodeAnalysis.CSharp.Syntax.MemberDeclarationSyntax)
        .Select(n => model.GetDeclaredSymbol(n)).Where(s => s != null).GroupBy(s => s!.ToDisplayString()).ToDictionary(g => g.Key, g => g.First()!);
    }

    /// <summary>
    /// This is the text of the whole first declaration, not only the body, without its outer
    /// trivia; comments or whitespace inside it also count as a change.
    /// </summary>
    private static string Body(ISymbol method) => method.DeclaringSyntaxReferences[0].GetSyntax().ToString();

    /// <summary>
    /// Rude edits become error diagnostics with id RudeEdit and are converted the same way as
    /// compiler errors.
    /// </summary>
    private RdHotReloadDiagnostic Rude(Location location, string message) => Diagnostic(Microsoft.CodeAnalysis.Diagnostic.Create("RudeEdit", "EditAndContinue", message, DiagnosticSeverity.Error, DiagnosticSeverity.Error, true, 0, location: location));

    private RdHotReloadDiagnostic Diagnostic(Diagnostic diagnostic)
    {
      var span = diagnostic.Location.GetLineSpan();
      // Line and character are zero-based and taken from the start of the span.
      return new RdHotReloadDiagnostic(myProjectGuid, diagnostic.Id, diagnostic.GetMessage(), span.Path, new RdCoords(span.StartLinePosition.Line, span.StartLinePosition.Character));
    }
  }
}
