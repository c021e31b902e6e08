/*
 * Holds a map from keys to value names plus time-series and histogram limits, with a text form of
 * comma-separated items. Each item is either a bare key or "key\value".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Util;

namespace DPA.Core.DataCollector;

public record MetricsProviderInfo(IDictionary<string, string[]> Metrics, int MaxTimeSeries, int MaxHistograms) {
  public string MetricsToString() {
    // A key with no values is written alone, and any other key gives one "key\value" item per
    // value. For example, {A:[], B:[x,y]} becomes "A,B\x,B\y".
    return string.Join(",", Metrics.SelectMany(m => (m.Value.IsNullOrEmpty() ? new[] { m.Key.ToString() }
                                                       : m.Value.Select(x => m.Key + "\\" + x))));
  }

  public static IDictionary<string, string[]> Parse(string metricsString) {
    var dict = new Dictionary<string, string[]>();
    var items = metricsString.Split(',');

    foreach (var item in items) {
      var res = item.Split('\\');
      // Items with more than one backslash are skipped. Repeated "key\value" items collect under
      // one key, but a bare key that was already seen makes Add throw.
      if (res.Length == 1) {
        dict.Add(item, Array.Empty<string>());
      }
      else if (res.Length == 2) {
        if (dict.TryGetValue(res[0], out var existValues)) {
          dict[res[0]] = existValues.Concat(res[1]).ToArray();
        }
        else {
          dict[res[0]] = new[] { res[1] };
        }
      }
    }

    return dict;
  }

  public MetricsProviderInfo Add(MetricsProviderInfo info) {
    // ToDictionary throws when a key is in both maps, so the two maps need distinct keys. Each
    // limit takes the larger value.
    var metricsUnion = Metrics.Concat(info.Metrics)
                              .ToDictionary(pair => pair.Key,
                                            pair => pair.Value);

    return new(metricsUnion, Math.Max(MaxTimeSeries, info.MaxTimeSeries), Math.Max(MaxHistograms, info.MaxHistograms));
  }
}
