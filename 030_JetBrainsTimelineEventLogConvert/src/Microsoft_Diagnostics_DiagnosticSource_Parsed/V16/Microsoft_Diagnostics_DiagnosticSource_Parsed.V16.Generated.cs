/*
 * Defines payloads for parsed diagnostic-source events. Each After struct carries TraceIdentifier,
 * ModuleVersionId and MetadataToken, while each Before struct carries only TraceIdentifier.
 * TraceIdentifier is therefore the one field common to both kinds. Every field here is a string,
 * including MetadataToken and ReadCount, so any numeric use of them needs parsing first.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Diagnostics_DiagnosticSource_Parsed.V16
{
	
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct AspNetCoreAfterControllerActionMethodId33 {
		public string TraceIdentifier;
		
		public string ModuleVersionId;
		
		public string MetadataToken;
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct AspNetCoreAfterHandlerMethodId35 {
		public string TraceIdentifier;
		
		public string ModuleVersionId;
		
		public string MetadataToken;
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct AspNetCoreAfterViewComponentId37 {
		public string TraceIdentifier;
		
		public string ModuleVersionId;
		
		public string MetadataToken;
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct AspNetCoreBeforeControllerActionMethodId34 {
		public string TraceIdentifier;
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct AspNetCoreBeforeHandlerMethodId36 {
		public string TraceIdentifier;
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct AspNetCoreBeforeViewComponentId38 {
		public string TraceIdentifier;
	}
	
	/// <summary>
	/// This is the only struct here that is neither a before nor an after payload. It pairs a
	/// command identifier with a read count that is stored as a string.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DpaSqlCommandDataReaderDisposingId32 {
		public string CommandId;
		
		public string ReadCount;
	}
}
