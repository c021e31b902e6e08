/*
 * Fires a tick signal about 30 times per second, starting immediately, with the current QPC
 * timestamp as its value, and skips a tick while the previous one is still being handled.
 */
using System;
using System.Threading;
using BeatyBit.Armature.Core;
using JetBrains.Common.Util;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;

namespace DPA.Monitoring.Services;

public class TimerService
{
    private long myIsProcessing;
    public ISignal<ulong> Tick { get; } = new Signal<ulong>("TimerService");

    public TimerService(Lifetime lifetime)
    {
        var timer = new Timer(_ =>
        {
            // If handlers from an earlier tick are still running, this callback returns without
            // firing, so handlers never run for two ticks at once.
            if (Interlocked.CompareExchange(ref myIsProcessing, 1, 0) == 1)
                return;
            // Exceptions from handlers are caught and logged here, so the flag below is still
            // cleared.
            Logger.Catch(() => Tick.Fire((ulong) ProcessInfoApi.QpcTimestamp));
            Interlocked.Exchange(ref myIsProcessing, 0);
        }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 30));
        // The timer is disposed with the lifetime, which ends the ticks.
        lifetime.AddDispose(timer);
    }
}
