/*
 * Three refresh levels, none, ordinary and forced; Disallow is 0.
 */
namespace Mono.Debugging.Evaluation
{
  public enum Refresh
  {
    Disallow,
    AllowRefresh,
    AllowForceRefresh
  }
}
