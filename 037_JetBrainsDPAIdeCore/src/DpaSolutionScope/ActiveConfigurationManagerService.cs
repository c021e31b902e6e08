/*
 * Turns each change of the solution's active build configuration and platform into a new
 * presentation scope. The constructor subscribes to the configuration property as seen on the main
 * thread. For each value it takes a main-thread read lock, builds a BuildConfigurationInfo from
 * the configuration's Uid and a generated name, and advances the main-thread lifetime chain. It
 * then queues work on the sequential scheduler that advances the background chain and asks the
 * factory to create the scope with both lifetimes. The two SequentialLifetimes are the only state
 * the callbacks share.
 */
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope
{
  [UsedImplicitly]
  public class ActiveConfigurationManagerService
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ActiveConfigurationManagerService>();
    
    public ActiveConfigurationManagerService(
      IActiveConfigurationManager configurationManager,
      IPresentationScopeFactory presentationScopeFactory,
      IShellLocks locks, IScopeRunner scopeRunner, SequentialScheduler scheduler,
      [NotNull] MainThreadLifetime mainThreadLifetime,
      Lifetime lifetime
    )
    {
      
      // Next() on each chain terminates the lifetime it handed out before, so a new configuration
      // tears down the scope built for the previous one.
      var sequentialLifetimes = new SequentialLifetimes(lifetime);
      var mainThreadSequentialLifetimes = new SequentialLifetimes(mainThreadLifetime);
      
      scopeRunner.GetMainThreadProperty(configurationManager.ActiveConfigurationAndPlatform).Advise(lifetime,
        configuration =>
          TaskEx.NoAwait(locks.StartMainRead(lifetime, () =>
          {
            var buildConfigurationInfo = new BuildConfigurationInfo
            {
              Identity = new BuildConfigurationId(configuration.Uid),
              Name = BuildConfigurationNameEx.CreateName(configuration),
            };
            ourLogger.Info($"OnActiveConfigurationChange: {buildConfigurationInfo.Name}");
            // This is created inside the main-thread read action, before the scheduler hop, so the
            // main-thread chain advances in the order the configurations arrive.
            var nextMainThreadPresentationScopeLifetime = new MainThreadLifetime(mainThreadSequentialLifetimes.Next().With(lt =>
              lt.Id = "nextPresentationScopeMainThread")
            );
            // Scope creation is queued on the sequential scheduler, so creations run one after
            // another rather than overlapping. The completed task returned below means nothing
            // further is awaited.
            lifetime.StartAsync(scheduler, () =>
                      {
                        var nextPresentationScopeLifetime = sequentialLifetimes.Next().With(lt => lt.Id = "nextPresentationScope");
                        presentationScopeFactory.CreatePresentationScope(nextPresentationScopeLifetime, nextMainThreadPresentationScopeLifetime,
                          buildConfigurationInfo);
                        return Task.CompletedTask;
                      });
          })));
    }
  }

}
