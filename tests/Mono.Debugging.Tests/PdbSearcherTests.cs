/*
 * Checks the candidate PDB locations that PdbSearcher gives with the default finder. Files keeps
 * only file-system candidates, in order. For a copied product assembly, the first candidate is the
 * absent pdb beside the copy and exactly one more exists. A missing assembly gives only the place
 * beside it.
 */
using System.IO;
using System.Linq;
using Debugger.Common.Location;
using JetBrains.Util;
using Mono.Debugging.Symbols;

namespace Mono.Debugging.Tests
{
  public class PdbSearcherTests
  {
    private static readonly PdbSearcher Searcher = new PdbSearcher(new IPdbPossibleLocationsFinder[] { new DefaultPdbPossibleLocationsFinder() });

    private static FileSystemPath[] Files(FileSystemPath assembly) =>
      Searcher.FindPdbsForAssembly(assembly).OfType<FileSystemSymbolsLocation>().Select(l => l.Location).ToArray();

    [Fact]
    public void FindsPdbBesideTheModuleThenTheOneNamedInItsDebugDirectory()
    {
      var dir = Directory.CreateTempSubdirectory().FullName;
      var built = typeof(PdbSearcher).Assembly.Location;
      var copy = Path.Combine(dir, "Mono.Debugging.dll");
      File.Copy(built, copy);
      var files = Files(FileSystemPath.Parse(copy));

      // The copy's folder has no pdb, so the first candidate, beside the module, is absent.
      Assert.Equal(Path.Combine(dir, "Mono.Debugging.pdb"), files[0].FullPath);
      Assert.False(files[0].ExistsFile);
      Assert.True(files.Skip(1).Single().ExistsFile);
    }

    [Fact]
    public void MissingAssemblyGivesOnlyTheAbsentPlaceBesideIt()
    {
      var missing = FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "no-such-dir", "App.dll"));
      var files = Files(missing);
      // ChangeExtension swaps the extension, so App.dll gives App.pdb.
      Assert.Equal(new[] { missing.ChangeExtension("pdb") }, files);
      Assert.False(files[0].ExistsFile);
    }
  }
}
