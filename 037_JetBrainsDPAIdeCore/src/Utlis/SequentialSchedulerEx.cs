/*
 * Creates an object on a sequential scheduler together with its own scope lifetime, and ties the
 * end of that lifetime to the parent. The factory runs on the scheduler under the parent lifetime
 * and receives the scope lifetime. When the parent ends, the scope is terminated through the same
 * scheduler, so creation and teardown share one queue.
 */
namespace JetBrains.DPA.Ide.Core.Utlis
{
    using System;
    using System.Threading.Tasks;
    using JetBrains.Lifetimes;
    using JetBrains.Util;
    using JetBrains.Util.Concurrency.Threading;
    using JetBrains.Util.Extension;

    public static class SequentialSchedulerEx
    {
        public static async Task<TScope> CreateScopeAsync<TScope>(this SequentialScheduler scheduler, string name, Lifetime parentLifetime, ILogger logger, 
                                                                  Func<Lifetime, Task<TScope>> factory)
            where TScope : class
        {
            logger.Verbose($"Schdule {name} creation");
            // Defined under Eternal rather than the parent, so ending the parent does not end the
            // scope synchronously; that termination is queued on the scheduler instead.
            var scopeLifetimeDefinition = Lifetime.Define(Lifetime.Eternal, name);

            var creationTask = await parentLifetime.StartAsync(scheduler, async () =>
            {
                logger.Verbose($"Start {name} creation");
                
                try
                {
                    var t = await factory(scopeLifetimeDefinition.Lifetime);
                    logger.Verbose($"End {name} creation");
                    
                    return t;
                }
                catch (TaskCanceledException e)
                {
                    logger.Warn(e);
                    scopeLifetimeDefinition.Terminate();
                    // Cancellation is logged only as a warning, while other failures are logged as
                    // errors below; both end the scope and return null.
                    return null;
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    scopeLifetimeDefinition.Terminate();
                    return null;
                }
            });

            // A null result means creation failed and the scope is already terminated, so no
            // termination handler is registered.
            if (creationTask != null)
            {
                // If the parent has already terminated, TryOnTermination returns false and the
                // scope is queued for termination right away.
                if (!parentLifetime.TryOnTermination(() =>
                    {
                        scheduler.Queue(() =>
                        {
                            logger.Verbose($"Start {name} termination");
                            scopeLifetimeDefinition.Terminate();
                            logger.Verbose($"End {name} termination");
                        });
                    }))
                {
                    scheduler.Queue(() =>
                    {
                        logger.Verbose($"Start {name} inplace termination");
                        scopeLifetimeDefinition.Terminate();
                        logger.Verbose($"End {name} inplace termination");
                    });
                }                
            }

            return creationTask;
        }
    }
}
