namespace Mono.Debugging.Win32.RazorPathResolution
{
  /// <summary>The session's Razor path resolvers, asked in turn through one composite.</summary>
  public interface IRazorFilePathResolverManager
  {
    CompositeRazorFilePathResolver CompositeResolver { get; }
  }
}
