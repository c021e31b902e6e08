namespace JetBrains.Rider.Model;

/// <summary>An action the frontend's problems view offers on a problem, by id, with optional text and icon.</summary>
public sealed record RdProblemsViewAction(string ActionId, string? Text, string? Icon);
