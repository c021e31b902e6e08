// Plays the IDE's side of the dynamic program analysis: gives the solution scope its DPA folder, builds the
// storage the way the solution scope registers it, and hands out ids that persist across runs.
using System;
using System.IO;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Host.Jobs
{
  public class DpaJob : IHostJob
  {
    public string Name => "dpa";

    public string Usage => "<folder>: DPA storage in the folder; ids given out go on from the last run";

    public int Run(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      using (var definition = new LifetimeDefinition())
      {
        var lifetime = definition.Lifetime;
        var builder = new Builder("SolutionScope", new[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
        builder.Treat<Lifetime>().AsInstance(lifetime);
        builder.Treat<IStorageLocation>().AsInstance(new FolderStorageLocation(Path.GetFullPath(args[0])));
        // As the solution scope registers them.
        builder.Treat<IStorage>().AsCreated<DPA.Core.Storage.Impl.Storage>().AsSingleton(lifetime);
        builder.Treat<IStorageScope>().AsCreatedWith(() => builder.Build<IStorage>());
        builder.Treat<IIdGenerator>().AsCreated<IdGenerator>().AsSingleton(lifetime);

        var ids = builder.Build<IIdGenerator>();
        Console.WriteLine($"session {ids.NextSessionId()}, issue {ids.NextIssueId()}, occurrence {ids.NextSuspicionId()}");

        var configuration = new BuildConfigurationInfo(new BuildConfigurationId("Debug|Any CPU"), "Debug");
        var scope = builder.Build<IStorage>().GetBuildConfigurationStorageScope(configuration);
        var configurationIds = new IdGenerator(scope, lifetime);
        Console.WriteLine($"{configuration.Name}: session {configurationIds.NextSessionId()}");
      }
      Console.WriteLine($"stored in {Path.GetFullPath(args[0])}");
      return 0;
    }

    private class FolderStorageLocation : IStorageLocation
    {
      public FolderStorageLocation(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }
  }
}
