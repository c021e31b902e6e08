/*
 * Checks that an issue filter survives a round trip through its settings string, and that strings
 * without exactly four semicolon-separated fields fail to parse.
 */
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing.Impl;

namespace DPA.Core.Tests
{
  public class FilterSettingsTests
  {
    [Fact]
    public void FilterRoundTripsThroughItsSettingsString()
    {
      var filter = new IssueFilter("app", "App.dll", "App.Services.*", "Load");
      Assert.True(IssueFilterSettingsStringParser.TryParse(filter.ToSettingsString(), out var parsed));
      Assert.Equal(filter.ToString(), parsed.ToString());
    }

    [Theory]
    [InlineData("")]
    [InlineData("app;App.dll;Load")]
    [InlineData("app;App.dll;A;B;C")]
    public void SettingsStringWithoutFourFieldsIsNoFilter(string settings)
    {
      Assert.False(IssueFilterSettingsStringParser.TryParse(settings, out _));
    }
  }
}
