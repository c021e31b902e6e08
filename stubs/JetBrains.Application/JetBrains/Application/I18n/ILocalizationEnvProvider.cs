// Stands in for the host's source of the environment variables that carry its UI language to child processes.
using System.Collections.Generic;

namespace JetBrains.Application.I18n;

public interface ILocalizationEnvProvider
{
  IReadOnlyDictionary<string, string> GetEnvironmentVariables();
}
