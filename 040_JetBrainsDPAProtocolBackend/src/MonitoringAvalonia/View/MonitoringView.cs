/*
 * Keeps the last session posted from the view model and redraws on each session change and on a
 * 500 ms render-priority timer, so the timeline keeps moving even when no new events arrive.
 * Render draws three 18-pixel text rows, then a chart with CPU in red scaled to 100, memory in
 * blue scaled to its largest value, and each GC as a green vertical line.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using DPA.Monitoring.DataTypes;
using DPA.Monitoring.Services;
using JetBrains.Common.Timeline.Framework.Interface.EventJournal;
using JetBrains.DPA.Monitoring.Avalonia.ViewModel;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Monitoring.Avalonia.View
{
  /// <summary>
  /// The monitoring tool window's content: the active session's latest CPU, memory, GC and counter values and their
  /// timeline as lines over the last minute, drawn anew every half second.
  /// </summary>
  public class MonitoringView : Control
  {
    private static readonly TimeSpan ourWindow = TimeSpan.FromMinutes(1);
    private IMonitoringSessionDataContainer? mySession;

    public MonitoringView(MonitoringVm monitoringVm, Lifetime lifetime)
    {
      // Posted so that the field is written and the control invalidated on the UI thread, where
      // Render reads the field.
      monitoringVm.DataContainer.ActiveSession.Subscribe(lifetime, session => Dispatcher.UIThread.Post(() =>
      {
        mySession = session;
        InvalidateVisual();
      }));
      var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Render, (_, _) => InvalidateVisual());
      timer.Start();
      // Stops the timer on the UI thread when the lifetime ends; nothing else stops it.
      lifetime.OnTermination(() => Dispatcher.UIThread.Post(timer.Stop));
    }

    public override void Render(DrawingContext context)
    {
      context.FillRectangle(Brushes.White, Bounds.WithX(0).WithY(0));
      var session = mySession;
      if (session == null)
      {
        DrawText(context, "No monitoring session", 0);
        return;
      }

      var cpu = session.Timeline.GetEvents(EventKinds.CpuUsage);
      var memory = session.Timeline.GetEvents(EventKinds.MemoryUsage);
      var gcs = session.Timeline.GetEvents(EventKinds.Gc);
      DrawText(context, $"Session {session.ProtocolSession.MediatorSessionId}, pid {session.ProtocolSession.Pid.Value}, {session.Timeline.Now:mm\\:ss}", 0);
      // Empty lists show 0, and memory is divided by 1024 × 1024 for the MB figure, so 52428800
      // reads 50.0.
      DrawText(context, $"CPU {(cpu.Count > 0 ? cpu[^1].Value.Value : 0):0.0} %, memory {(memory.Count > 0 ? memory[^1].Value.Value : 0) / (1024 * 1024):0.0} MB, GCs {gcs.Count}", 1);
      DrawText(context, string.Join(", ", session.Counters.OrderBy(counter => counter.Name).Select(counter => $"{counter.Name} {counter.Value:0.##}")), 2);

      // The chart starts at y = 58, below the three text rows, and Math.Max keeps its size from
      // going negative in a small control.
      var chart = new Rect(4, 3 * 18 + 4, Math.Max(0, Bounds.Width - 8), Math.Max(0, Bounds.Height - 3 * 18 - 8));
      context.DrawRectangle(new Pen(Brushes.Gray), chart);
      DrawLine(context, chart, cpu, session.Timeline.Now, 100, Brushes.Red);
      // Scaled to the largest memory value in the whole timeline, not just the last minute, and to
      // 1 when there are none.
      DrawLine(context, chart, memory, session.Timeline.Now, memory.Count > 0 ? memory.Max(value => value.Value.Value) : 1, Brushes.Blue);
      foreach (var gc in gcs)
      {
        var x = X(chart, gc.Start, session.Timeline.Now);
        if (x >= chart.Left) context.DrawLine(new Pen(Brushes.Green), new Point(x, chart.Top), new Point(x, chart.Bottom));
      }
    }

    /// <summary>
    /// Now is the right edge and one minute back is the left: with Right 604 and width 600, an
    /// event 30 s old lands at 604 − 0.5 × 600 = 304.
    /// </summary>
    private static double X(Rect chart, TimeSpan time, TimeSpan now) => chart.Right - (now - time) / ourWindow * chart.Width;

    private static void DrawLine(DrawingContext context, Rect chart, System.Collections.Generic.IReadOnlyList<JournalEvent> values, TimeSpan now, double max, IBrush brush)
    {
      var pen = new Pen(brush);
      Point? previous = null;
      foreach (var value in values.Where(value => value.Start >= now - ourWindow))
      {
        // Clamping max to 1e-9 avoids a division by zero, and a value equal to max reaches the top
        // of the chart.
        var point = new Point(X(chart, value.Start, now), chart.Bottom - value.Value.Value / Math.Max(max, 1e-9) * chart.Height);
        if (previous is { } from) context.DrawLine(pen, from, point);
        previous = point;
      }
    }

    private static void DrawText(DrawingContext context, string text, int line) =>
      context.DrawText(new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Typeface.Default, 12, Brushes.Black),
        new Point(4, 2 + line * 18));
  }
}
