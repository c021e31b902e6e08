/*
 * Walks the events of one memory-mapped timeline section in order, decoding each with a parser
 * into one of two alternating buffers so the event just before the current one stays readable.
 * TryReadNextEvent advances; TryGetTimestamp peeks at the current event's tick, reading one first
 * if none is held.
 */
using System;
using DPA.Core.DataCollector.Dal.V2.Service;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage.Impl;
using JetBrains.Lifetimes;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Timeline.EventLog.Converter.Events;

namespace DPA.Core.DataCollector.Dal.V2
{
	public class SectionParserStreamReader<TBuffer, TParser> where TBuffer : BufferBase, new() where TParser : IParser<TBuffer>, new()
	{
		/// <summary>
		/// Swapped with Buffer on each read, so after a read it holds the previous event's
		/// contents.
		/// </summary>
		public TBuffer BufferPrev = new TBuffer();
		public TBuffer Buffer = new TBuffer();

		private bool myHasCurrent;
		private TParser myParser;
		private readonly IStreamContentReader myContentReader;

		public SectionParserStreamReader(Lifetime lifetime, IMemoryMappedSection section)
		{
			myParser = new TParser();
			Type = (TimelineSectionTypes)section.Type;
			var sectionData = section.LoadSectionData(lifetime);
			if (sectionData is null)
			{
				throw new ApplicationException(
					$"section {section.Type}.{section.Version} has no sectionData");
			}

			// Reading starts at offset zero of the loaded section data.
			myContentReader = new StreamContentReader(lifetime, sectionData, 0);
		}

		public TimelineSectionTypes Type { get; }

		public ulong Offset => (ulong) myContentReader.CurrentPosition;

		public ulong Length => (ulong) myContentReader.Length;

		public bool TryReadNextEvent()
		{
			var hasDataToRead = myContentReader.HasDataToRead;
			if (hasDataToRead)
			{
				{
					var temp = Buffer;
					Buffer = BufferPrev;
					BufferPrev = temp;
				}
				myParser.ProcessEvent(myContentReader, Buffer);
			}

			myHasCurrent = hasDataToRead;
			return hasDataToRead;
		}

		public bool TryGetTimestamp(out ulong timestamp)
		{
			// The current event is reused until TryReadNextEvent runs again, so repeated calls
			// return the same tick without advancing the reader.
			if (myHasCurrent || TryReadNextEvent())
			{
				timestamp = Buffer.SystemData.Tick;
				return myHasCurrent;
			}

			timestamp = 0;

			return false;
		}
	}
}
