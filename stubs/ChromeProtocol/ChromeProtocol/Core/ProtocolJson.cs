// Stands in for the DevTools protocol client's JSON mapping: camelCase names, nulls left out, wrapped ids as plain strings.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ChromeProtocol.Core
{
  public static class ProtocolJson
  {
    public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
      ContractResolver = new CamelCasePropertyNamesContractResolver(),
      NullValueHandling = NullValueHandling.Ignore,
      Converters = { new WrappedStringConverter() }
    });

    /// <summary>Event classes are named after the event and nested in their domain's class: Target.TargetCreated is "Target.targetCreated".</summary>
    public static string EventName(Type eventType) =>
      eventType.DeclaringType!.Name + "." + char.ToLowerInvariant(eventType.Name[0]) + eventType.Name.Substring(1);

    private sealed class WrappedStringConverter : JsonConverter
    {
      public override bool CanConvert(Type objectType) => typeof(WrappedString).IsAssignableFrom(objectType);

      public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer) =>
        reader.TokenType == JsonToken.Null ? null : Activator.CreateInstance(objectType, reader.Value?.ToString());

      public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) => writer.WriteValue(((WrappedString) value!).Value);
    }
  }
}
