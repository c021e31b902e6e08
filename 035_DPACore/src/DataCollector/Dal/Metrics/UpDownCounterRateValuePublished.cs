/*
 * Immutable record of one up-down counter reading, compared by value across all six string fields.
 */
namespace DPA.Core.DataCollector.Dal.Metrics;

public readonly record struct UpDownCounterRateValuePublished(
    string SessionId, 
    string MeterName,
    string InstrumentName,
    string Unit,
    string Tags,
    string Value);
