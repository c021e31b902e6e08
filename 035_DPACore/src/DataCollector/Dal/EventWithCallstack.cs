/*
 * Pairs an event value with the index of its call tree entry.
 */
namespace DPA.Core.DataCollector.Dal;

public readonly record struct EventWithCallstack<T>(T Event, int CallTreeIndex);
