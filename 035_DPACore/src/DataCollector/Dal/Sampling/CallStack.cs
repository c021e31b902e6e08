/*
 * Immutable value record pairing a thread id with an integer call tree id.
 */
namespace DPA.Core.DataCollector.Dal.Sampling;

public readonly record struct CallStack(uint ThreadId, int CallTreeId);
