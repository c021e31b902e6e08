/*
 * Holds one entry of the target list returned by the browser's /json endpoint, with JsonProperty
 * attributes mapping its camelCase keys; every property is nullable since any key may be absent,
 * and url is read as a Uri.
 */
using System;
using Newtonsoft.Json;

namespace JetBrains.Debugger.BrowserHub.Chromium;

public class TargetInfo {
    [JsonProperty("description")]           public string? Description           { get; set; }
    [JsonProperty("devtoolsFrontendUrl")]   public string? DevtoolsFrontendUrl   { get; set; }
    [JsonProperty("id")]                    public string? Id                    { get; set; }
    [JsonProperty("title")]                 public string? Title                 { get; set; }
    [JsonProperty("type")]                  public string? Type                  { get; set; }
    [JsonProperty("url")]                   public Uri?    Url                   { get; set; }
    [JsonProperty("webSocketDebuggerUrl")]  public string? WebSocketDebuggerUrl  { get; set; }
}
