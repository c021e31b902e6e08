/*
 * Immutable record of one gauge reading, with LastValue and Tags held as plain strings.
 */
namespace DPA.Core.DataCollector.Dal.Metrics;

public readonly record struct GaugeValuePublished(
    string SessionId, 
    string MeterName, 
    string InstrumentName, 
    string Unit, 
    string Tags, 
    string LastValue);
