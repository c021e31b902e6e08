/*
 * Checks how ExternalCodeInfoProvider classifies frames and types through its custom providers.
 * Provider treats a frame as an assembly name and counts the ones starting with "My" as
 * just-my-code. It gives the empty name no assembly info and maps a type to its simple name.
 * Custom pairs a priority with a function from assembly name to answer.
 */
using System;
using JetBrains.Metadata.Utils;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Tests
{
  public class ExternalCodeInfoTests
  {
    /// <summary>Frames are assembly names, those starting with "My" being just-my-code; types are never.</summary>
    private class Provider(params ICustomExternalCodeInfoProvider[] providers)
      : ExternalCodeInfoProvider<string, Type>(providers, Logger.GetLogger<ExternalCodeInfoTests>())
    {
      protected override bool IsJustMyCode(string frame) => frame.StartsWith("My");
      protected override AssemblyNameInfo GetAssemblyInfo(string frame) => frame == "" ? null : new AssemblyNameInfo(frame);
      protected override bool IsJustMyCode(Type type) => false;
      protected override AssemblyNameInfo GetAssemblyInfo(Type type) => new(type.Name);
    }

    private class Lib;

    private class Custom(int priority, Func<string, ExternalCodeInfo> answer) : ICustomExternalCodeInfoProvider
    {
      public int Priority => priority;
      public ExternalCodeInfo GetExternalCodeInfo(AssemblyNameInfo assemblyNameInfo) => answer(assemblyNameInfo.Name);
    }

    [Fact]
    public void JustMyCodeIsUserCodeElseTheSurestProviderOfHighestPriorityDecides()
    {
      var provider = new Provider(
        new Custom(1, name => ExternalCodeInfo.ExternalCode),
        new Custom(3, name => name == "Lib" ? ExternalCodeInfo.UserCode : ExternalCodeInfo.Unsure),
        new Custom(2, name => name == "Broken" ? throw new InvalidOperationException() : ExternalCodeInfo.Unsure));

      // "MyApp" starts with "My", so it is user code even though the priority 1 provider would
      // call it external.
      Assert.Equal(ExternalCodeInfo.UserCode, provider.GetFrameInfo("MyApp"));
      // Priority 3 says UserCode and priority 1 says ExternalCode; the higher priority wins.
      Assert.Equal(ExternalCodeInfo.UserCode, provider.GetFrameInfo("Lib"));
      // typeof(Lib).Name is "Lib", so a type reaches the same answer through GetTypeInfo.
      Assert.Equal(ExternalCodeInfo.UserCode, provider.GetTypeInfo(typeof(Lib)));
      // Priority 3 is unsure and priority 2 throws, so the throw is passed over and priority 1's
      // ExternalCode decides.
      Assert.Equal(ExternalCodeInfo.ExternalCode, provider.GetFrameInfo("Broken"));
      // The empty frame has no assembly info and ends as external code.
      Assert.Equal(ExternalCodeInfo.ExternalCode, provider.GetFrameInfo(""));
      // With no custom providers, a frame that is not just-my-code defaults to external code.
      Assert.Equal(ExternalCodeInfo.ExternalCode, new Provider().GetFrameInfo("Lib"));
    }
  }
}
