namespace JetBrains.DotTrace.Ide.Rider.Startup
{
  /// <summary>
  /// The plug-in's start-up namespace. The solution components that hand the plug-in's services on when a solution opens import
  /// it; the IDE's component host starts them, so no type of it is needed here.
  /// </summary>
  internal static class NamespaceDoc
  {
  }
}
