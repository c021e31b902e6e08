/*
 * Immutable value record for one sampled span: thread, start and end times, call stack number and
 * thread state.
 */
using JetBrains.Common.Timeline.EventLog.Interface;
using JetBrains.DotTrace.Features.Processing.Timeline.V2;

namespace DPA.Core.DataCollector.Dal.Sampling;

public readonly record struct SamplingInfo(ThreadId ThreadId, ulong StartTime, ulong EndTime, int CallStack, ThreadState ThreadState);
