/*
 * Immutable record of one histogram reading, where Quantiles is a single string rather than a
 * collection.
 */
namespace DPA.Core.DataCollector.Dal.Metrics;

public readonly record struct HistogramValuePublished(
    string SessionId, 
    string MeterName, 
    string InstrumentName, 
    string Unit, 
    string Tags, 
    string Quantiles);
