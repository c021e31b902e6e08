/*
 * Carries named values as two parallel arrays, where Names[i] belongs to Values[i]. ReadProperties
 * and WriteProperties move them over the pipe names first, then values. The From overloads build
 * the arrays from dictionaries or tuple sequences, converting raw values with
 * IValueSerializationService.CreateValue unless they are already Value objects. ToDictionary and
 * GetPairs go the other way and keep only entries that the service's TryGetValue can convert to
 * the requested type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;

namespace Microsoft.DotNet.DesignTools.Protocol.Values;

public class NameValuePairs : IDataPipeObject
{
    public string[] Names { get; set; }

    public Value[] Values { get; set; }

    /// <summary>
    /// Empty arrays let a new instance be written or iterated without null checks.
    /// </summary>
    public NameValuePairs()
    {
        this.Names = Array.Empty<string>();
        this.Values = Array.Empty<Value>();
    }

    /// <summary>
    /// The arrays are stored as given rather than copied; GetPairs and ToDictionary index Names by
    /// Values' length, so Names must be at least as long as Values.
    /// </summary>
    public NameValuePairs(string[] names, Value[] values)
    {
        this.Names = names;
        this.Values = values;
    }

    /// <summary>
    /// The read order must match WriteProperties: string array first, then the Value array.
    /// </summary>
    public void ReadProperties(IDataPipeReader reader)
    {
        this.Names = reader.ReadStringArray();
        this.Values = reader.ReadObjectArray<Value>();
    }

    public void WriteProperties(IDataPipeWriter writer)
    {
        writer.WriteStringArray(this.Names);
        writer.WriteObjectArray(this.Values);
    }

    /// <summary>
    /// Each key is cast to string, so a non-string key throws InvalidCastException; entries keep
    /// the dictionary's enumeration order.
    /// </summary>
    public static NameValuePairs From(IDictionary dictionary, IValueSerializationService valueSerialization)
    {
        string[] names = new string[dictionary.Count];
        Value[] values = new Value[dictionary.Count];

        int i = 0;
        foreach (DictionaryEntry entry in dictionary)
        {
            names[i] = (string)entry.Key;
            values[i] = valueSerialization.CreateValue(entry.Value);
            i++;
        }

        return new NameValuePairs(names, values);
    }

    /// <summary>
    /// Lists are used because the sequence's length is not known beforehand; repeated names are
    /// kept as separate entries.
    /// </summary>
    public static NameValuePairs From<TValue>(IEnumerable<(string Name, TValue Value)> keyValueTuple, IValueSerializationService valueSerialization)
    {
        var values = new List<Value>();

        var names = new List<string>();

        foreach ((string Name, TValue Value) in keyValueTuple)
        {
            names.Add(Name);
            values.Add(valueSerialization.CreateValue(Value));
        }

        return new NameValuePairs(names.ToArray(), values.ToArray());
    }

    public static NameValuePairs From<TValue>(IDictionary<string, TValue> dictionary, IValueSerializationService valueSerialization)
    {
        string[] names = new string[dictionary.Count];
        Value[] values = new Value[dictionary.Count];

        int i = 0;
        foreach ((string name, TValue? value) in dictionary)
        {
            names[i] = name;
            values[i] = valueSerialization.CreateValue(value);
            i++;
        }

        return new NameValuePairs(names, values);
    }

    /// <summary>
    /// A Dictionary argument fits both the non-generic IDictionary overload and the
    /// IDictionary&lt;string, TValue&gt; overload; this exact-type overload is the better match, so
    /// such calls bind here.
    /// </summary>
    public static NameValuePairs From<TValue>(Dictionary<string, TValue> dictionary, IValueSerializationService valueSerialization)
    {
        string[] names = new string[dictionary.Count];
        Value[] values = new Value[dictionary.Count];

        int i = 0;
        foreach ((string name, TValue? value) in dictionary)
        {
            names[i] = name;
            values[i] = valueSerialization.CreateValue(value);
            i++;
        }

        return new NameValuePairs(names, values);
    }

    /// <summary>
    /// The values are already Value objects, so they are copied into the array without any
    /// conversion.
    /// </summary>
    public static NameValuePairs From(IDictionary<string, Value> dictionary)
    {
        string[] names = new string[dictionary.Count];
        Value[] values = new Value[dictionary.Count];

        int i = 0;
        foreach ((string name, Value value) in dictionary)
        {
            names[i] = name;
            values[i] = value;
            i++;
        }

        return new NameValuePairs(names, values);
    }

    /// <summary>
    /// Entries the service cannot convert are skipped; when a name appears twice, the later value
    /// overwrites the earlier one.
    /// </summary>
    public Dictionary<string, object?> ToDictionary(IValueSerializationService valueSerialization)
    {
        var result = new Dictionary<string, object?>();
        AddToDictionary(this, result, valueSerialization);
        return result;
    }

    public Dictionary<string, TValue> ToDictionary<TValue>(IValueSerializationService valueSerialization)
    {
        var result = new Dictionary<string, TValue>();
        AddToDictionary(this, result, valueSerialization);
        return result;
    }

    /// <summary>
    /// Evaluated lazily on each enumeration; entries that fail TryGetValue are skipped, and
    /// repeated names are yielded every time they appear.
    /// </summary>
    public IEnumerable<(string Name, TValue Value)> GetPairs<TValue>(IValueSerializationService valueSerialization)
    {
        for (int i = 0, n = Values.Length; i < n; i++)
        {
            if (valueSerialization.TryGetValue(Values[i], out TValue value))
            {
                yield return (Names[i], value);
            }
        }
    }

    /// <summary>
    /// The indexer assignment lets a repeated name overwrite the earlier value, where Add would
    /// throw.
    /// </summary>
    private static void AddToDictionary<TValue>(NameValuePairs nameValuePairs, IDictionary<string, TValue> dictionary, IValueSerializationService valueSerialization)
    {
        for (int i = 0, n = nameValuePairs.Values.Length; i < n; i++)
        {
            if (valueSerialization.TryGetValue(nameValuePairs.Values[i], out TValue value))
            {
                dictionary[nameValuePairs.Names[i]] = value;
            }
        }
    }
}
