/*
 * Wraps a Lifetime in a distinct type that converts implicitly back to Lifetime or OuterLifetime,
 * so it can be passed wherever either is expected.
 */
using JetBrains.Lifetimes;

namespace DPA.Core.Util
{
  public class MainThreadLifetime
  {
    private readonly Lifetime myLifetime;
    
    public MainThreadLifetime(Lifetime lifetime)
    {
      myLifetime = lifetime;
    }
    
    public Lifetime Lifetime => myLifetime;
    
    public static implicit operator OuterLifetime(MainThreadLifetime lifetime) => (OuterLifetime) lifetime.myLifetime;
    
    public static implicit operator Lifetime(MainThreadLifetime lifetime) => lifetime.myLifetime;
  }
}
