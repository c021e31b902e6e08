// Plays the IDE's variables view for the debug-mono job: a frame's arguments and locals as the session's value renderers present them.
using System;
using System.Linq;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Host.Jobs
{
  public static class MonoFrameValues
  {
    /// <summary>Each argument and local as "name = value", an array's or object's children one level down in braces.</summary>
    public static void Print(IStackFrame frame)
    {
      var options = frame.DebuggerSession.EvaluationOptions;
      foreach (var argument in frame.GetArguments2(options))
        Console.WriteLine("  argument " + Render(argument, options, true));
      foreach (var local in frame.GetLocalVariables2(options))
        Console.WriteLine("  local " + Render(local, options, true));
    }

    public static string Render(IValueEntity value, IPresentationOptions options, bool withChildren)
    {
      var text = $"{value.GetKeyPresentation(options).KeyName} = {string.Concat(value.GetValuePresentation(options).Value.Select(part => part.Value))}";
      return withChildren && value.GetChildren(options).ToList() is { Count: > 0 } children
        ? text + $" {{{string.Join(", ", children.Select(child => Render(child, options, false)))}}}"
        : text;
    }
  }
}
