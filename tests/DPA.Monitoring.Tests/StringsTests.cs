using System.Linq;
using DPA.Monitoring.Resources;
using JetBrains.Application.I18n;
using JetBrains.Lifetimes;

namespace DPA.Monitoring.Tests
{
  public class StringsTests
  {
    // The monitoring options pages' and settings' texts come from the part's own resources once a culture is set up.
    [Fact]
    public void EveryMonitoringTextComesFromTheResources()
    {
      using var lifetime = new LifetimeDefinition();
      StandaloneCultureContextComponent.Ensure(lifetime.Lifetime);

      Assert.Equal("seconds", Strings.OptionsPage_Seconds);
      Assert.All(typeof(Strings).GetProperties().Where(p => p.PropertyType == typeof(string)),
        p => Assert.False(string.IsNullOrEmpty((string) p.GetValue(null)), p.Name));
    }
  }
}
