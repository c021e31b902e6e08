/*
 * Defines a fixed table of nine event counter providers, each pairing a provider name with a GUID
 * parsed from a literal. The fields are static readonly, so each CountersProviderInfo is created
 * once when the class is first used and then shared by every reader.
 */
using DPA.Core.DataCollector;
using System;

namespace DPA.Monitoring.Counters
{
  public static class CountersProviders
  {
    /// <summary>
    /// Guid.Parse runs during type initialization, so a malformed literal would make the first
    /// access to CountersProviders throw a TypeInitializationException.
    /// </summary>
    public static readonly CountersProviderInfo
      SystemRuntimeProvider = new CountersProviderInfo(
        "System.Runtime",
        global::System.Guid.Parse("49592c0f-5a05-516d-aa4b-a64e02026c89")
      );


    public static readonly CountersProviderInfo
      MicrosoftAspNetCoreHostingProvider = new CountersProviderInfo(
        "Microsoft.AspNetCore.Hosting",
        global::System.Guid.Parse("9ded64a4-414c-5251-dcf7-1e4e20c15e70")
      );


    public static readonly CountersProviderInfo
      MicrosoftAspNetCoreHttpConnectionsProvider = new CountersProviderInfo(
        "Microsoft.AspNetCore.Http.Connections",
        global::System.Guid.Parse("c26fe4b6-8790-5d41-5900-0f2b6b74efaa")
      );


    /// <summary>
    /// This name uses hyphens where the others use dots, and it is stored exactly as written.
    /// </summary>
    public static readonly CountersProviderInfo
      MicrosoftAspNetCoreServerKestrelProvider = new CountersProviderInfo(
        "Microsoft-AspNetCore-Server-Kestrel",
        global::System.Guid.Parse("bdeb4676-a36e-5442-db99-4764e2326c7d")
      );


    public static readonly CountersProviderInfo
      SystemNetHttpProvider = new CountersProviderInfo(
        "System.Net.Http",
        global::System.Guid.Parse("d30b5633-7ef1-5485-b4e0-94979b102068")
      );


    public static readonly CountersProviderInfo
      SystemNetNameResolutionProvider = new CountersProviderInfo(
        "System.Net.NameResolution",
        global::System.Guid.Parse("4b326142-bfb5-5ed3-8585-7714181d14b0")
      );


    public static readonly CountersProviderInfo
      SystemNetSecurityProvider = new CountersProviderInfo(
        "System.Net.Security",
        global::System.Guid.Parse("7beee6b1-e3fa-5ddb-34be-1404ad0e2520")
      );


    public static readonly CountersProviderInfo
      SystemNetSocketsProvider = new CountersProviderInfo(
        "System.Net.Sockets",
        global::System.Guid.Parse("d5b2e7d4-b6ec-50ae-7cde-af89427ad21f")
      );


    public static readonly CountersProviderInfo
      MicrosoftEntityFrameworkCoreProvider = new CountersProviderInfo(
        "Microsoft.EntityFrameworkCore",
        global::System.Guid.Parse("4dfd3f7c-f8d1-5fed-538d-493454d9cc12")
      );
  }
}
