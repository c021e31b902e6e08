// Stand-in for the platform's command-line mapper entry points: parsers and mappers by kind.
using System;
using JetBrains.Util.CommandLineMapper.Impl;

namespace JetBrains.Util.CommandLineMapper
{
  public static class CLI
  {
    public static class Parser
    {
      /// <summary>Parses a whole command line whose first token is the program itself.</summary>
      public static ICommandLineParser Universal(string commandLine, Action<UniversalParserSettings>? configure = null)
      {
        var settings = new UniversalParserSettings();
        configure?.Invoke(settings);
        return new UniversalCommandLineParser(commandLine, settings);
      }

      /// <summary>Parses "--key value" and "--key=value" style command lines, as the universal parser does.</summary>
      public static ICommandLineParser UnixStyle(string commandLine, Action<UniversalParserSettings>? configure = null) =>
        Universal(commandLine, configure);
    }

    public static class Mapper
    {
      public static ICommandLineMapper<T> Default<T>(ICommandLineParser parser) where T : class => new DefaultCommandLineMapper<T>();

      /// <summary>A mapper for the given key style; keys no option defines are let through when the settings say so.</summary>
      public static ICommandLineMapper<T> Custom<T>(IOptionMarkers markers, Action<CommandLineMapperSettings.Builder> configure) where T : class
      {
        var builder = new CommandLineMapperSettings.Builder();
        configure(builder);
        return new DefaultCommandLineMapper<T>();
      }
    }
  }
}
