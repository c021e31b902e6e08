using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Debugger.BrowserHub.Chromium;

/// <summary>
/// Polls the browser's HTTP target list once a second and tells of each target whose title or URL
/// changed since the last poll.
/// </summary>
[Obsolete("Polls the HTTP endpoint; the protocol's target events tell of new and gone targets.")]
public static class ChromiumTargetInfoTracker
{
    public static ISource<TargetInfo> Subscribe(ChromiumHttpClient httpClient, Lifetime lifetime)
    {
        var changes = new Signal<TargetInfo>();
        var known = new Dictionary<string, (string? Title, Uri? Url)>();
        Task.Run(async () =>
        {
            while (lifetime.IsAlive)
            {
                await Task.Delay(1000, lifetime).ConfigureAwait(false);
                foreach (var target in await httpClient.ListTargetsAsync(lifetime).ConfigureAwait(false))
                {
                    if (target.Id == null || known.TryGetValue(target.Id, out var last) && last == (target.Title, target.Url)) continue;
                    known[target.Id] = (target.Title, target.Url);
                    changes.Fire(target);
                }
            }
        }, lifetime);
        return changes;
    }
}
