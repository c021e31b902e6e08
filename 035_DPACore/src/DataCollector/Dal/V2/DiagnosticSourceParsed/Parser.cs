/*
 * Decodes one recorded diagnostic-source event from a memory-mapped stream into a buffer.
 * ProcessEvent first reads the common system header as an unaligned struct, then switches on the
 * buffer's event id to decode the matching payload. StackWalk is read as a fixed struct. Every
 * other event has a byte-size prefix followed by one to three null-terminated UTF-16 strings, read
 * in layout order while a running byte count bounds each read. Each case writes only its own field
 * on the buffer, and an unlisted id throws after the header has been stored.
 */
using System;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Diagnostics_DiagnosticSource_Parsed.V16;
using JetBrains.Common.Util.MemoryMappedStorage;

namespace DPA.Core.DataCollector.Dal.V2.DiagnosticSourceParsed
{
  /// <summary>
  /// Keeps no fields of its own; all results go into the buffer that the caller passes to each
  /// call.
  /// </summary>
  public class Parser : IParser<OneEventBuffer>
  {
    /// <summary>
    /// Fills buffer from the reader's current position, which must be the start of one event
    /// record. The header read comes first because the payload follows it in the stream. If it were
    /// skipped, every case would read header bytes as payload. The switch then reads the fields
    /// that its event defines.
    /// </summary>
    public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer)
    {
      // Common event data
      buffer.SystemData = contentReader.ReadUnaligned<SystemData>();

      // Specific event data
      switch (buffer.EventId)
      {
        // Any id without a case below lands here even though this label comes first, because a C#
        // switch matches by value, not by position. The exception carries no message, and
        // buffer.SystemData has already been overwritten by the time it is thrown.
        default:
          throw new ArgumentOutOfRangeException();
        // --- EventId: 0
        case EventId.StackWalk:
          // A single unaligned read of a fixed-layout struct. Unlike every other case there is no
          // size prefix, so the struct's own layout fixes how many bytes are consumed.
          buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
          break;
        // --- EventId: 5
        case EventId.EfCoreSqlConnectionErrorId5V1:
          {
            // The braces around each case give it its own scope. Without them, __size and the
            // string locals would clash across cases, because all sections of a switch share one
            // declaration space. ReadSize reads the byte length of the strings that follow, and
            // that length is the limit for reading them.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // With a single string there is nothing after it, so the remaining size is not
            // updated.
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            // Only this field is assigned and the buffer's other event fields are left as they
            // were, so consumers must pick the field that matches EventId.
            buffer.EfCoreSqlConnectionErrorId5V1 = new EfCoreSqlConnectionErrorId5V1 { ConnectionId = ConnectionId, };
          }
          // Each break ends its case, because C# does not allow one switch section to fall through
          // into the next.
          break;
        // --- EventId: 6
        case EventId.EfCoreSqlCommandExecutingId6V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Each string costs its UTF-16 length plus a two-byte null terminator. For example,
            // with __size 40 and CommandId "ab", (2 + 1) * 2 = 6 bytes are taken off, leaving 34
            // for the next read.
            string CommandId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandId.Length + 1) * 2;
            // The limit passed is the number of bytes still left, so this read stops at the
            // payload end if no terminator appears before it.
            string CommandText = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandText.Length + 1) * 2;
            // The last string needs no subtraction because no field follows it.
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            // The initializer only copies the locals. It is the read order above that must match
            // the payload layout: swapping two reads would put each value into the wrong field.
            buffer.EfCoreSqlCommandExecutingId6V1 = new EfCoreSqlCommandExecutingId6V1
            {
              CommandId = CommandId,
              CommandText = CommandText,
              ConnectionId = ConnectionId,
            };
          }
          break;
        // --- EventId: 7
        case EventId.EfCoreSqlCommandExecutedId7:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string CommandId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandId.Length + 1) * 2;
            // Duration is stored as the raw string from the payload, and no number parsing happens
            // here.
            string Duration = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.EfCoreSqlCommandExecutedId7 = new EfCoreSqlCommandExecutedId7 { CommandId = CommandId, Duration = Duration, };
          }
          break;
        // --- EventId: 8
        case EventId.EfCoreSqlCommandErrorId8V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Error events read just the command id, as one string bounded by the payload size.
            string CommandId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.EfCoreSqlCommandErrorId8V1 = new EfCoreSqlCommandErrorId8V1 { CommandId = CommandId, };
          }
          break;
        // --- EventId: 9
        case EventId.EfCoreSqlCommandDataReaderDisposingId9:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Data-reader disposing events read the command id first, then the read count from the
            // bytes left after it.
            string CommandId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandId.Length + 1) * 2;
            // ReadCount stays a string exactly as written in the event, like Duration in the
            // executed events.
            string ReadCount = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.EfCoreSqlCommandDataReaderDisposingId9 = new EfCoreSqlCommandDataReaderDisposingId9
            {
              CommandId = CommandId,
              ReadCount = ReadCount,
            };
          }
          break;
        // --- EventId: 10
        case EventId.SqlClientSqlConnectionOpeningId10V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // The opening payload holds the client connection id first and the connection string
            // second. The id's bytes are subtracted before the second read.
            string ClientConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ClientConnectionId.Length + 1) * 2;
            string ConnectionString = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlConnectionOpeningId10V1 = new SqlClientSqlConnectionOpeningId10V1
            {
              ClientConnectionId = ClientConnectionId,
              ConnectionString = ConnectionString,
            };
          }
          break;
        // --- EventId: 11
        case EventId.SqlClientSqlConnectionOpenedId11:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Same two-string layout as the opening event, but the first field is stored as
            // ConnectionId.
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ConnectionId.Length + 1) * 2;
            string ConnectionString = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlConnectionOpenedId11 = new SqlClientSqlConnectionOpenedId11
            {
              ConnectionId = ConnectionId,
              ConnectionString = ConnectionString,
            };
          }
          break;
        // --- EventId: 12
        case EventId.SqlClientSqlConnectionOpenErrorId12V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // The open-error, close-error, closing and closed events for this client each read the
            // connection id alone.
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlConnectionOpenErrorId12V1 = new SqlClientSqlConnectionOpenErrorId12V1 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 13
        case EventId.SqlClientSqlConnectionCloseErrorId13V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlConnectionCloseErrorId13V1 = new SqlClientSqlConnectionCloseErrorId13V1 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 14
        case EventId.SqlClientSqlConnectionClosingId14V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlConnectionClosingId14V1 = new SqlClientSqlConnectionClosingId14V1 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 15
        case EventId.SqlClientSqlConnectionClosedId15:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlConnectionClosedId15 = new SqlClientSqlConnectionClosedId15 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 16
        case EventId.SqlClientSqlCommandExecutingId16V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Three strings are read in order: operation id, command text, connection id. Both
            // subtractions are needed so that the connection id read is limited to the bytes after
            // the command text.
            string OperationId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (OperationId.Length + 1) * 2;
            string CommandText = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandText.Length + 1) * 2;
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlCommandExecutingId16V1 = new SqlClientSqlCommandExecutingId16V1
            {
              OperationId = OperationId,
              CommandText = CommandText,
              ConnectionId = ConnectionId,
            };
          }
          break;
        // --- EventId: 17
        case EventId.SqlClientSqlCommandExecutedId17:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Executed and error events here read just the operation id.
            string OperationId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlCommandExecutedId17 = new SqlClientSqlCommandExecutedId17 { OperationId = OperationId, };
          }
          break;
        // --- EventId: 18
        case EventId.SqlClientSqlCommandErrorId18V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string OperationId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.SqlClientSqlCommandErrorId18V1 = new SqlClientSqlCommandErrorId18V1 { OperationId = OperationId, };
          }
          break;
        // --- EventId: 1
        case EventId.EfCoreSqlConnectionOpeningId1V1:
          {
            // Ids 1 to 4 sit after 18 in the source, and 19 follows 22 further down. Placement has
            // no effect on which case runs.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ConnectionId.Length + 1) * 2;
            string ConnectionString = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.EfCoreSqlConnectionOpeningId1V1 = new EfCoreSqlConnectionOpeningId1V1
            {
              ConnectionId = ConnectionId,
              ConnectionString = ConnectionString,
            };
          }
          break;
        // --- EventId: 2
        case EventId.EfCoreSqlConnectionOpenedId2:
          {
            // Ids 1 and 2 share the two-string connection layout, while 3 and 4 read one string.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ConnectionId.Length + 1) * 2;
            string ConnectionString = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.EfCoreSqlConnectionOpenedId2 = new EfCoreSqlConnectionOpenedId2
            {
              ConnectionId = ConnectionId,
              ConnectionString = ConnectionString,
            };
          }
          break;
        // --- EventId: 3
        case EventId.EfCoreSqlConnectionClosingId3V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.EfCoreSqlConnectionClosingId3V1 = new EfCoreSqlConnectionClosingId3V1 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 4
        case EventId.EfCoreSqlConnectionClosedId4:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.EfCoreSqlConnectionClosedId4 = new EfCoreSqlConnectionClosedId4 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 22
        case EventId.MicrosoftSqlClientSqlConnectionOpeningId22V1:
          {
            // Mirrors the id 10 case field for field, under a separate event id and payload type.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ClientConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ClientConnectionId.Length + 1) * 2;
            string ConnectionString = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlConnectionOpeningId22V1 = new MicrosoftSqlClientSqlConnectionOpeningId22V1
            {
              ClientConnectionId = ClientConnectionId,
              ConnectionString = ConnectionString,
            };
          }
          break;
        // --- EventId: 19
        case EventId.MicrosoftSqlClientSqlConnectionOpenedId19:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ConnectionId.Length + 1) * 2;
            string ConnectionString = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlConnectionOpenedId19 = new MicrosoftSqlClientSqlConnectionOpenedId19
            {
              ConnectionId = ConnectionId,
              ConnectionString = ConnectionString,
            };
          }
          break;
        // --- EventId: 23
        case EventId.MicrosoftSqlClientSqlConnectionOpenErrorId23V1:
          {
            // The single-string events 23 to 26 read only the connection id.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlConnectionOpenErrorId23V1 = new MicrosoftSqlClientSqlConnectionOpenErrorId23V1 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 24
        case EventId.MicrosoftSqlClientSqlConnectionCloseErrorId24V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlConnectionCloseErrorId24V1 = new MicrosoftSqlClientSqlConnectionCloseErrorId24V1 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 25
        case EventId.MicrosoftSqlClientSqlConnectionClosingId25V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlConnectionClosingId25V1 = new MicrosoftSqlClientSqlConnectionClosingId25V1 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 26
        case EventId.MicrosoftSqlClientSqlConnectionClosedId26:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlConnectionClosedId26 = new MicrosoftSqlClientSqlConnectionClosedId26 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 20
        case EventId.MicrosoftSqlClientSqlCommandExecutingId20V1:
          {
            // Same three-string layout and size bookkeeping as id 16.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string OperationId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (OperationId.Length + 1) * 2;
            string CommandText = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandText.Length + 1) * 2;
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlCommandExecutingId20V1 = new MicrosoftSqlClientSqlCommandExecutingId20V1
            {
              OperationId = OperationId,
              CommandText = CommandText,
              ConnectionId = ConnectionId,
            };
          }
          break;
        // --- EventId: 21
        case EventId.MicrosoftSqlClientSqlCommandExecutedId21:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string OperationId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlCommandExecutedId21 = new MicrosoftSqlClientSqlCommandExecutedId21 { OperationId = OperationId, };
          }
          break;
        // --- EventId: 27
        case EventId.MicrosoftSqlClientSqlCommandErrorId27V1:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string OperationId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.MicrosoftSqlClientSqlCommandErrorId27V1 = new MicrosoftSqlClientSqlCommandErrorId27V1 { OperationId = OperationId, };
          }
          break;
        // --- EventId: 28
        case EventId.DpaSqlConnectionOpenedId28:
          {
            // Events 28 to 32 follow the same size-prefixed string layout. Event 28 reads two
            // strings here.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ConnectionId.Length + 1) * 2;
            string ConnectionString = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.DpaSqlConnectionOpenedId28 = new DpaSqlConnectionOpenedId28 { ConnectionId = ConnectionId, ConnectionString = ConnectionString, };
          }
          break;
        // --- EventId: 29
        case EventId.DpaSqlConnectionClosedId29:
          {
            // Closed event 29 reads the connection id alone.
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string ConnectionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.DpaSqlConnectionClosedId29 = new DpaSqlConnectionClosedId29 { ConnectionId = ConnectionId, };
          }
          break;
        // --- EventId: 30
        case EventId.DpaSqlCommandExecutingId30:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string CommandId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandId.Length + 1) * 2;
            // Only two strings are read here, so the command text is the last field and takes
            // whatever remains after the command id.
            string CommandText = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.DpaSqlCommandExecutingId30 = new DpaSqlCommandExecutingId30 { CommandId = CommandId, CommandText = CommandText, };
          }
          break;
        // --- EventId: 31
        case EventId.DpaSqlCommandExecutedId31:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string CommandId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandId.Length + 1) * 2;
            // As in id 7, Duration stays as text.
            string Duration = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.DpaSqlCommandExecutedId31 = new DpaSqlCommandExecutedId31 { CommandId = CommandId, Duration = Duration, };
          }
          break;
        // --- EventId: 32
        case EventId.DpaSqlCommandDataReaderDisposingId32:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string CommandId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (CommandId.Length + 1) * 2;
            // ReadCount is read with the bytes left after the command id.
            string ReadCount = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.DpaSqlCommandDataReaderDisposingId32 = new DpaSqlCommandDataReaderDisposingId32 { CommandId = CommandId, ReadCount = ReadCount, };
          }
          break;
        // --- EventId: 33
        case EventId.AspNetCoreAfterControllerActionMethodId33:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // The after-method events 33, 35 and 37 read three strings: trace identifier, module
            // version id and metadata token. Each is kept as text, with no parsing into a Guid or
            // a number.
            string TraceIdentifier = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (TraceIdentifier.Length + 1) * 2;
            string ModuleVersionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ModuleVersionId.Length + 1) * 2;
            string MetadataToken = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (MetadataToken.Length + 1) * 2;

            buffer.AspNetCoreAfterControllerActionMethodId33 = new AspNetCoreAfterControllerActionMethodId33
            {
              TraceIdentifier = TraceIdentifier,
              ModuleVersionId = ModuleVersionId,
              MetadataToken = MetadataToken,
            };
          }
          break;
        // --- EventId: 34
        case EventId.AspNetCoreBeforeControllerActionMethodId34:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // The matching before-method events 34, 36 and 38 read only the trace identifier.
            string TraceIdentifier = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.AspNetCoreBeforeControllerActionMethodId34 = new AspNetCoreBeforeControllerActionMethodId34 { TraceIdentifier = TraceIdentifier, };
          }
          break;
        // --- EventId: 35
        case EventId.AspNetCoreAfterHandlerMethodId35:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Same three-field layout as id 33.
            string TraceIdentifier = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (TraceIdentifier.Length + 1) * 2;
            string ModuleVersionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ModuleVersionId.Length + 1) * 2;
            string MetadataToken = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (MetadataToken.Length + 1) * 2;

            buffer.AspNetCoreAfterHandlerMethodId35 = new AspNetCoreAfterHandlerMethodId35
            {
              TraceIdentifier = TraceIdentifier,
              ModuleVersionId = ModuleVersionId,
              MetadataToken = MetadataToken,
            };
          }
          break;
        // --- EventId: 36
        case EventId.AspNetCoreBeforeHandlerMethodId36:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            string TraceIdentifier = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            buffer.AspNetCoreBeforeHandlerMethodId36 = new AspNetCoreBeforeHandlerMethodId36 { TraceIdentifier = TraceIdentifier, };
          }
          break;
        // --- EventId: 37
        case EventId.AspNetCoreAfterViewComponentId37:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Same three-field layout as ids 33 and 35.
            string TraceIdentifier = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (TraceIdentifier.Length + 1) * 2;
            string ModuleVersionId = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (ModuleVersionId.Length + 1) * 2;
            string MetadataToken = contentReader.ReadUnicodeStringUntilNullOrEnd(__size); __size -= (MetadataToken.Length + 1) * 2;

            buffer.AspNetCoreAfterViewComponentId37 = new AspNetCoreAfterViewComponentId37
            {
              TraceIdentifier = TraceIdentifier,
              ModuleVersionId = ModuleVersionId,
              MetadataToken = MetadataToken,
            };
          }
          break;
        // --- EventId: 38
        case EventId.AspNetCoreBeforeViewComponentId38:
          {
            int __size = StreamContentReaderEx.ReadSize(contentReader);
            // Like every size-prefixed case, this read is bounded by __size.
            string TraceIdentifier = contentReader.ReadUnicodeStringUntilNullOrEnd(__size);

            // As in every case, a newly created payload object is assigned to the field rather
            // than an existing one being updated.
            buffer.AspNetCoreBeforeViewComponentId38 = new AspNetCoreBeforeViewComponentId38 { TraceIdentifier = TraceIdentifier, };
          }
          break;
      }
    }
  }
}
