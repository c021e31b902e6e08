// Stands in for the out-of-process UI framework's environment of UI processes that the IDE starts: the host's name and its UI language.
using System.Collections.Generic;
using JetBrains.Application.I18n;

namespace JetBrains.AvaloniaExternal.Backend.Rider;

public class RiderEnvironmentMutator : IExternalProcessEnvironmentMutator
{
  private readonly ILocalizationEnvProvider myLocalizationEnvProvider;

  public RiderEnvironmentMutator(ILocalizationEnvProvider localizationEnvProvider) => myLocalizationEnvProvider = localizationEnvProvider;

  public void Mutate(IDictionary<string, string?> environment)
  {
    environment["EXTERNAL_APP_PROCESS_HOST"] = "Rider";
    foreach (var pair in myLocalizationEnvProvider.GetEnvironmentVariables()) environment[pair.Key] = pair.Value;
  }
}
