// Plays the IDE's and the collector's side of the dynamic program analysis: gives the solution scope its DPA
// folder, builds the storage the way the solution scope registers it (ids handed out persist across runs), and
// feeds a session's runtime events to its data events provider, which the inspections listen to.
using System;
using System.IO;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.SolutionComponents;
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

    public string Usage => "<folder>: DPA storage in the folder (ids go on from the last run); a session's events as the inspections get them";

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

        FeedSession(lifetime);
      }
      Console.WriteLine($"stored in {Path.GetFullPath(args[0])}");
      return 0;
    }

    // What a collector writes for a process: allocations, and SQL commands that two providers (EF Core over
    // SqlClient) both report.
    private static void FeedSession(Lifetime lifetime)
    {
      var clrEvents = new ClrEvents();
      var events = new DataEventsProvider(lifetime, clrEvents, new ExecutingCommandCache(), new NullSessionStatistics());
      events.OnAllocationTick.Advise(lifetime, tick =>
        Console.WriteLine($"allocation: {tick.Event.TypeName} {tick.Event.AllocationAmount} bytes, kind {(AllocationKind) tick.Event.AllocationKind}"));
      events.OnCommandExecuting.AdviseWithTimestamp(lifetime, command =>
        Console.WriteLine($"command executing at {command.Timestamp}: {command.Event.Event.SqlProviderType} `{command.Event.Event.CommandText}`"));
      events.OnCommandExecuted.AdviseWithTimestamp(lifetime, command =>
        Console.WriteLine($"command executed at {command.Timestamp}: {command.Event.CommandId}"));
      events.StreamingFinished.Advise(lifetime, _ => Console.WriteLine("streaming finished"));

      const uint thread = 7;
      clrEvents.SessionStarted.Fire(new SessionStarted(Environment.ProcessId, true, 10_000_000, DateTime.UtcNow, 0));
      clrEvents.OnAllocationTickWithCallstack.Fire(100, new EventWithCallstack<AllocationTick>(
        new AllocationTick(0, 102_400, AllocationTick.SohAllocationKind, 1, "App.Orders+<>c__DisplayClass3_0"), 1));
      clrEvents.OnAllocationTickWithCallstack.Fire(110, new EventWithCallstack<AllocationTick>(
        new AllocationTick(0, 2_097_152, AllocationTick.LohAllocationKind, 2, "System.Byte[]"), 2));
      for (var i = 0; i < 2; i++)
      {
        var command = Guid.NewGuid();
        const string text = "SELECT * FROM Orders WHERE Id = @id";
        clrEvents.OnCommandExecutingWithCallstack.Fire(200 + (ulong) i * 10, new EventWithCallstack<CommandExecuting>(
          new CommandExecuting(SqlProviderType.EfCore, thread, command, text), 3));
        clrEvents.OnCommandExecutingWithCallstack.Fire(201 + (ulong) i * 10, new EventWithCallstack<CommandExecuting>(
          new CommandExecuting(SqlProviderType.SqlClient, thread, command, text), 3));
        clrEvents.OnCommandExecuted.Fire(205 + (ulong) i * 10, new CommandExecuted(thread, command, TimeSpan.FromMilliseconds(4)));
      }
      clrEvents.EventsFinished.Fire();
    }

    private class FolderStorageLocation : IStorageLocation
    {
      public FolderStorageLocation(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }
  }
}
