/*
 * Checks persistent storage across runs. Each Run opens a new storage over the same temporary
 * folder and ends its lifetime afterwards, so consecutive Runs act like restarts. The tests cover
 * the id generator continuing past earlier runs, maps reopened with other types,
 * per-build-configuration scopes, and the archive's active issues.
 */
using System;
using System.IO;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Tests
{
  public class StorageTests : IDisposable
  {
    /// <summary>
    /// A fresh folder per test class instance, which Dispose deletes with its contents.
    /// </summary>
    private readonly string myFolder = Path.Combine(Path.GetTempPath(), "dpa-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      if (Directory.Exists(myFolder)) Directory.Delete(myFolder, true);
    }

    private class Location : IStorageLocation
    {
      public Location(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }

    private T Run<T>(Func<IStorage, Lifetime, T> action)
    {
      using var definition = new LifetimeDefinition();
      // The lifetime ends when Run returns. Anything the test needs, such as a count, must be read
      // inside the action and returned.
      return action(new DPA.Core.Storage.Impl.Storage(new Location(myFolder), definition.Lifetime), definition.Lifetime);
    }

    [Fact]
    public void IdsGoOnFromTheLastRunOverTheSameFolder()
    {
      // An empty folder gives 2001 and the next run gives 4001, so the second run starts a whole
      // range past the first.
      var first = Run((storage, lifetime) => new IdGenerator(storage, lifetime).NextIssueId());
      var second = Run((storage, lifetime) => new IdGenerator(storage, lifetime).NextIssueId());
      Assert.Equal(new IssueId(2001), first);
      Assert.Equal(new IssueId(4001), second);
    }

    [Fact]
    public void IdsStartPastTheNextWriteBoundaryOfTheStoredValue()
    {
      // Writes 1234 into the map and key the generator reads. The generator then starts at 3001
      // rather than 2001.
      Run((storage, lifetime) =>
        storage.GetMap("IdGenerator", UnsafeMarshallers.UnicodeStringMarshaller, UnsafeMarshallers.LongMarshaller)["SessionId"] = 1234);
      var id = Run((storage, lifetime) => new IdGenerator(storage, lifetime).NextSessionId());
      Assert.Equal(new SessionId(3001), id);
    }

    [Fact]
    public void MapReopenedWithOtherTypesStartsEmpty()
    {
      Run((storage, lifetime) =>
        storage.GetMap("Map", UnsafeMarshallers.UnicodeStringMarshaller, UnsafeMarshallers.LongMarshaller)["a"] = 1);
      // The same map name, opened with a string value marshaller instead of a long one, finds no
      // entries.
      var count = Run((storage, lifetime) =>
        storage.GetMap("Map", UnsafeMarshallers.UnicodeStringMarshaller, UnsafeMarshallers.UnicodeStringMarshaller).Count);
      Assert.Equal(0, count);
    }

    [Fact]
    public void BuildConfigurationsKeepTheirOwnMaps()
    {
      var debug = new BuildConfigurationInfo(new BuildConfigurationId("Debug"), "Debug");
      var release = new BuildConfigurationInfo(new BuildConfigurationId("Release"), "Release");
      Run((storage, lifetime) =>
        storage.GetBuildConfigurationStorageScope(debug)
          .GetMap("Map", UnsafeMarshallers.UnicodeStringMarshaller, UnsafeMarshallers.LongMarshaller)["a"] = 1);
      // The entry written under the Debug scope is seen only there, not under Release.
      var (inDebug, inRelease) = Run((storage, lifetime) => (
        storage.GetBuildConfigurationStorageScope(debug)
          .GetMap("Map", UnsafeMarshallers.UnicodeStringMarshaller, UnsafeMarshallers.LongMarshaller).ContainsKey("a"),
        storage.GetBuildConfigurationStorageScope(release)
          .GetMap("Map", UnsafeMarshallers.UnicodeStringMarshaller, UnsafeMarshallers.LongMarshaller).ContainsKey("a")));
      Assert.True(inDebug);
      Assert.False(inRelease);
    }
    [Fact]
    public void ActiveIssuesAndTheirMethodInstancesStayUntilOutdated()
    {
      Run((storage, lifetime) =>
      {
        // The first run stores an active LOH issue with one method instance whose body hash is 42.
        // The second run reads both back and outdates the issue.
        var archive = new OutdaterArchiveStorage(storage, new IdGenerator(storage, lifetime));
        var module = archive.CreateModuleInstance(new DalModuleInstance(Guid.NewGuid(), new StringId(1)));
        var instance = archive.CreateMethodInstance(new DalMethodInstance(new StringId(2), new StringId(3), module, new MethodBodyHash(42)));
        archive.AddActiveIssue(new IssueId(7), IssueType.AllocationLoh, new[] { instance });
        return 0;
      });
      Run((storage, lifetime) =>
      {
        var archive = new OutdaterArchiveStorage(storage, new IdGenerator(storage, lifetime));
        Assert.Equal(IssueType.AllocationLoh, Assert.Single(archive.EnumerateActiveIssues()).Value);
        Assert.Equal(new MethodBodyHash(42), archive.GetMethodInstance(Assert.Single(archive.GetMethodInstances(new IssueId(7)))).MethodBodyHash);
        archive.OutdateIssue(new IssueId(7));
        return 0;
      });
      // A third run finds no active issues, so the outdating was persisted.
      Assert.Empty(Run((storage, lifetime) => new OutdaterArchiveStorage(storage, new IdGenerator(storage, lifetime)).EnumerateActiveIssues()));
    }
  }
}
