/*
 * Immutable value record of one collection's count, depth, reason, type and sequence number.
 */
namespace DPA.Core.DataCollector.Dal.Clr;

public readonly record struct GcStart(int Count, int Depth, int Reason, int Type, int ClientSequenceNumber);
