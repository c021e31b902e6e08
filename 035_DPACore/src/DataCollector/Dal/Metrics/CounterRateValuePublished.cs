/*
 * Immutable record of one counter rate reading, with all six fields, Rate included, held as
 * strings.
 */
namespace DPA.Core.DataCollector.Dal.Metrics;

public readonly record struct CounterRateValuePublished(
    string SessionId, 
    string MeterName, 
    string InstrumentName, 
    string Unit, 
    string Tags, 
    string Rate);
