using System;
using System.IO;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util.CommandLineMapper;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend
{
  /// <summary>
  /// Start-up helpers of the backend process: logging, assembly resolution and the arguments the IDE starts it with.
  /// </summary>
  public static class ExternalProcessHelpers
  {
    /// <summary>Sends every log line of the process to its error output, where the IDE collects it.</summary>
    public static void InitLogger() =>
      Logger.AttachRootListener(Lifetime.Eternal, new TextWriterListener(Console.Error), LoggingLevel.INFO);

    /// <summary>Keeps the plug-in's probing folders for the assemblies loaded while the process runs.</summary>
    public static void InitResolver() => AppDomain.CurrentDomain.AssemblyResolve += RiderPluginAssemblyResolver.Resolve;

    /// <summary>The arguments mapped from the command line, or null, with the reason told, when they don't map.</summary>
    public static T TryParseArguments<T>(ICommandLineParser parser) where T : class
    {
      var mapper = CLI.Mapper.Default<T>(parser);
      try
      {
        return mapper.Map(parser);
      }
      catch (CommandLineMappingException e)
      {
        Console.Error.WriteLine($"{typeof(T).Name}: {e.Message}");
        return null;
      }
    }

    private sealed class TextWriterListener : ILogEventListener
    {
      private readonly TextWriter myWriter;

      public TextWriterListener(TextWriter writer) => myWriter = writer;

      public void OnLogEvent(string text) => myWriter.WriteLine(text);

      public void Dispose() => myWriter.Flush();
    }
  }
}
