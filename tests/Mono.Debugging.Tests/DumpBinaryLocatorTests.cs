/*
 * Copies this test assembly into a nested temporary folder under a random name. It reads the
 * copy's COFF timestamp and image size and asks a DumpBinaryLocator for it by name, timestamp and
 * size. The file locator passed in counts how often it is asked. The test expects the binary to be
 * found in the folder tree, copied elsewhere, served again after the folder is deleted, and the
 * locator to be asked only when the headers do not match.
 */
using System;
using System.IO;
using System.Reflection.PortableExecutable;
using JetBrains.Util;
using Microsoft.Diagnostics.Runtime;
using Mono.Debugging.Client.StartInfos;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class DumpBinaryLocatorTests
  {
    [Fact]
    public void BinaryIsFoundByItsHeadersInTheGivenFoldersThenServedFromTheCacheAndOnlyThenAskedOfTheSymbolLocator()
    {
      var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      var name = "Widget" + Guid.NewGuid().ToString("N") + ".dll";
      // The file sits one level below the added folder, so the search has to look into subfolders.
      var original = Path.Combine(folder, "sub", name);
      Directory.CreateDirectory(Path.GetDirectoryName(original));
      File.Copy(typeof(DumpBinaryLocatorTests).Assembly.Location, original);
      int timestamp, size;
      using (var pe = new PEReader(File.OpenRead(original)))
        (timestamp, size) = (pe.PEHeaders.CoffHeader.TimeDateStamp, pe.PEHeaders.PEHeader.SizeOfImage);
      var asked = 0;
      var locator = new DumpBinaryLocator(Answers.Create<IFileLocator>(_ => { asked++; return null; }));
      locator.AddLocations(FileSystemPath.Parse(folder));

      var found = locator.TryFindBinary(name, timestamp, size);
      try
      {
        Assert.NotEqual(original, found.FullPath);
        Assert.True(found.ExistsFile);
        Directory.Delete(folder, true);
        Assert.Equal(found, locator.TryFindBinary(name, timestamp, size));
        Assert.Equal(0, asked);

        // Size + 1 matches neither the cache nor the disk, so the file locator is asked once, and
        // its null gives an empty path.
        Assert.True(locator.TryFindBinary(name, timestamp, size + 1).IsEmpty);
        Assert.Equal(1, asked);
      }
      finally
      {
        // The locator's copy lives outside the deleted folder and must be removed on its own.
        found.Delete();
      }
    }
  }
}
