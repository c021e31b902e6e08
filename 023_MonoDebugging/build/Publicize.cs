// Build step of part 023: copies of Roslyn's assemblies with their internal types and members made public,
// compiled against (only) so the execution-prediction compiler can name Roslyn internals.
// At run time the real assemblies load, and IgnoresAccessChecksTo lets the calls through.
// Usage: dotnet run --file Publicize.cs -- <assembly>... <output folder>
#:package Mono.Cecil@0.11.6
using System.IO;
using System.Linq;
using Mono.Cecil;

var output = args[^1];
Directory.CreateDirectory(output);
var resolver = new DefaultAssemblyResolver();
foreach (var input in args[..^1])
  resolver.AddSearchDirectory(Path.GetDirectoryName(input));

foreach (var input in args[..^1])
{
  using var assembly = AssemblyDefinition.ReadAssembly(input, new ReaderParameters { AssemblyResolver = resolver });
  // Only Roslyn's own namespaces: its internal helpers in System.* namespaces would clash with the class library's.
  foreach (var type in assembly.MainModule.GetTypes().Where(t => IsRoslyns(TopLevel(t).Namespace)))
  {
    if (type.IsNested) type.IsNestedPublic = true;
    else type.IsPublic = true;
    foreach (var method in type.Methods.Where(m => !m.IsPublic)) method.IsPublic = true;
    // Fields named like events or properties would clash with them once public; those stay as they are.
    var memberNames = type.Events.Select(e => e.Name).Concat(type.Properties.Select(p => p.Name)).ToHashSet();
    foreach (var field in type.Fields.Where(f => !f.IsPublic && !memberNames.Contains(f.Name))) field.IsPublic = true;
  }
  assembly.Write(Path.Combine(output, Path.GetFileName(input)));
}

static TypeDefinition TopLevel(TypeDefinition type) => type.DeclaringType == null ? type : TopLevel(type.DeclaringType);

static bool IsRoslyns(string ns) => ns.StartsWith("Microsoft.CodeAnalysis") || ns.StartsWith("Microsoft.Cci") || ns.StartsWith("Roslyn");
