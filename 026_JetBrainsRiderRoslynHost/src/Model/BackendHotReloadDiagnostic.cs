/*
 * A compilation diagnostic with its id, project, file, line and column.
 */
namespace JetBrains.Rider.Model;

public sealed record BackendHotReloadDiagnostic(string DiagnosticId, string Message, int ProjectId, string FilePath, int Line, int Column);
