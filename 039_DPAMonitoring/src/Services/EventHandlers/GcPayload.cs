/*
 * Holds three strings: a type, its type name and its namespace.
 */
namespace DPA.Monitoring.Services.EventHandlers;

public record struct GcPayload(string Type, string TypeName, string Namespace);
