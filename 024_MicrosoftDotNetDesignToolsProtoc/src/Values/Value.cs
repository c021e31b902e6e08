/*
 * Abstract base for a serialized value, holding its kind, its TypeIdentity and the raw object;
 * ToInstance returns RawValue as stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;
using Microsoft.DotNet.DesignTools.Protocol.Types;

namespace Microsoft.DotNet.DesignTools.Protocol.Values;

public abstract class Value
{
    public ValueKind Kind { get; }

	public TypeIdentity Type { get; }

    public object? RawValue { get; set;  }

    /// <summary>The object this value stands for.</summary>
    public object? ToInstance() => RawValue;

	protected Value()
	{
		this.Type = null!;
	}
}
