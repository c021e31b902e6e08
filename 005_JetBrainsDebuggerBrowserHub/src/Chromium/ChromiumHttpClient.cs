/*
 * Queries a browser's remote-debugging HTTP endpoint on localhost at the given port, listing
 * targets via /json and closing a page via /json/close/{id}. Both calls share one HttpClient,
 * which Dispose releases, and bodies are streamed into Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace JetBrains.Debugger.BrowserHub.Chromium;

public class ChromiumHttpClient : IDisposable
{
    private readonly HttpClient client;

    public ChromiumHttpClient(int debuggingPort)
    {
        client = new HttpClient { BaseAddress = new Uri($"http://localhost:{debuggingPort}") };
    }
    public async Task<IEnumerable<TargetInfo>> ListTargetsAsync(CancellationToken token = default)
    {
        using var response = await client.GetAsync("/json", token).ConfigureAwait(false);
        // The status code is not checked, and a body that deserializes to null yields an empty
        // sequence instead.
        return await DeserializeJsonAsync<IEnumerable<TargetInfo>>(response).ConfigureAwait(false)
               ?? Enumerable.Empty<TargetInfo>();
    }

    public async Task<bool> ClosePageAsync(string pageId, CancellationToken token = default)
    {
        using var _ = await client.GetAsync($"/json/close/{pageId}", token).ConfigureAwait(false);
        // Only an exact 200 counts as closed; any other status returns false rather than throwing.
        return (int)_.StatusCode == 200;
    }

    public void Dispose() => client.Dispose();

    private static async Task<T?> DeserializeJsonAsync<T>(HttpResponseMessage message)
    {
        var serializer = new JsonSerializer();
        await using var stream = await message.Content.ReadAsStreamAsync().ConfigureAwait(false);
        // leaveOpen stops the reader from closing the stream, which the await using above
        // disposes.
        using var streamReader = new StreamReader(stream, leaveOpen: true);
        using var jsonTextReader = new JsonTextReader(streamReader);

        return serializer.Deserialize<T>(jsonTextReader);
    }
}
