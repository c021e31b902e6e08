/*
 * Immutable value record whose only field is a thread id, compared by value.
 */
namespace DPA.Core.DataCollector.Dal.Sampling;

public readonly record struct ThreadReady(uint ThreadId);
