/*
 * Declares the byte event codes and payload layouts for one provider's parsed connection, command
 * and controller-action events. EventId gives each event a code, and most payload-bearing codes
 * have a struct of the same name whose fields keep the order the layout attribute fixes. Every
 * payload field in this provider is a string, so identifiers, command text, durations and read
 * counts all arrive as text, and any numeric reading is left to the consumer. StackWalk and codes
 * 32 to 40 have no struct here.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Diagnostics_DiagnosticSource_Parsed.V16
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// Each member's number repeats the Id number in its name, for example DpaSqlConnectionOpenedId28
  /// = 28. The values cover 0 to 40 once each, though not in declaration order. The byte base type
  /// caps any new code at 255.
  /// </summary>
  public enum EventId : byte
  {
    /// <summary>
    /// StackWalk takes code 0, as in each EventId enum shown alongside, and has no payload struct.
    /// </summary>
    StackWalk = 0,
    DpaSqlConnectionOpenedId28 = 28,
    EfCoreSqlConnectionErrorId5V1 = 5,
    EfCoreSqlCommandExecutingId6V1 = 6,
    EfCoreSqlCommandExecutedId7 = 7,
    EfCoreSqlCommandErrorId8V1 = 8,
    EfCoreSqlCommandDataReaderDisposingId9 = 9,
    SqlClientSqlConnectionOpeningId10V1 = 10,
    SqlClientSqlConnectionOpenedId11 = 11,
    SqlClientSqlConnectionOpenErrorId12V1 = 12,
    SqlClientSqlConnectionCloseErrorId13V1 = 13,
    SqlClientSqlConnectionClosingId14V1 = 14,
    DpaSqlConnectionClosedId29 = 29,
    SqlClientSqlConnectionClosedId15 = 15,
    SqlClientSqlCommandExecutingId16V1 = 16,
    SqlClientSqlCommandExecutedId17 = 17,
    SqlClientSqlCommandErrorId18V1 = 18,
    MicrosoftSqlClientSqlConnectionOpenedId19 = 19,
    MicrosoftSqlClientSqlCommandExecutingId20V1 = 20,
    MicrosoftSqlClientSqlCommandExecutedId21 = 21,
    AspNetCoreAfterControllerActionMethodId33 = 33,
    AspNetCoreBeforeControllerActionMethodId34 = 34,
    DpaSqlCommandExecutingId30 = 30,
    AspNetCoreAfterHandlerMethodId35 = 35,
    AspNetCoreBeforeHandlerMethodId36 = 36,
    AspNetCoreAfterViewComponentId37 = 37,
    AspNetCoreBeforeViewComponentId38 = 38,
    MicrosoftSqlClientSqlConnectionOpeningId22V1 = 22,
    MicrosoftSqlClientSqlConnectionOpenErrorId23V1 = 23,
    MicrosoftSqlClientSqlConnectionCloseErrorId24V1 = 24,
    MicrosoftSqlClientSqlConnectionClosingId25V1 = 25,
    MicrosoftSqlClientSqlConnectionClosedId26 = 26,
    MicrosoftSqlClientSqlCommandErrorId27V1 = 27,
    DpaSqlCommandExecutedId31 = 31,
    DpaSqlCommandDataReaderDisposingId32 = 32,
    EfCoreSqlConnectionOpeningId1V1 = 1,
    EfCoreSqlConnectionOpenedId2 = 2,
    EfCoreSqlConnectionClosingId3V1 = 3,
    EfCoreSqlConnectionClosedId4 = 4,
    // Entity Framework events without a payload of their own.
    EfCoreSqlCommandCreatedId39V1 = 39,
    EfCoreSqlTransactionStartedId40V1 = 40
  }

  /// <summary>
  /// Sequential layout with Pack = 1 keeps fields in declaration order with no alignment padding,
  /// so reordering or inserting a field changes the payload shape. Duration is held as a string,
  /// not a number.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DpaSqlCommandExecutedId31
  {
    public string CommandId;
    public string Duration;
  }

  /// <summary>
  /// Unlike the EfCore and SqlClient executing payloads, this one has no ConnectionId, only the
  /// command identifier and its text.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DpaSqlCommandExecutingId30
  {
    public string CommandId;
    public string CommandText;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DpaSqlConnectionClosedId29
  {
    public string ConnectionId;
  }

  /// <summary>
  /// Same two string fields, in the same order, as the EfCore and SqlClient opened payloads.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DpaSqlConnectionOpenedId28
  {
    public string ConnectionId;
    public string ConnectionString;
  }

  /// <summary>
  /// ReadCount is a string like every field in this provider, so a count has to be parsed by
  /// whoever reads it.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlCommandDataReaderDisposingId9
  {
    public string CommandId;
    public string ReadCount;
  }

  /// <summary>
  /// Holds only the command identifier; no error text or code is part of the struct.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlCommandErrorId8V1
  {
    public string CommandId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlCommandExecutedId7
  {
    public string CommandId;
    public string Duration;
  }

  /// <summary>
  /// The only EfCore command payload that names the connection, through ConnectionId in third
  /// position after CommandId and CommandText.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlCommandExecutingId6V1
  {
    public string CommandId;
    public string CommandText;
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlConnectionClosedId4
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlConnectionClosingId3V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlConnectionErrorId5V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlConnectionOpenedId2
  {
    public string ConnectionId;
    public string ConnectionString;
  }

  /// <summary>
  /// Opening and opened EfCore payloads have identical field lists, so their layouts cannot tell
  /// the two events apart.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct EfCoreSqlConnectionOpeningId1V1
  {
    public string ConnectionId;
    public string ConnectionString;
  }

  /// <summary>
  /// The SqlClient and Microsoft SqlClient command events key on OperationId rather than the
  /// CommandId used by EfCore and Dpa.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlCommandErrorId27V1
  {
    public string OperationId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlCommandExecutedId21
  {
    public string OperationId;
  }

  /// <summary>
  /// Matches SqlClientSqlCommandExecutingId16V1 field for field: OperationId, CommandText,
  /// ConnectionId.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlCommandExecutingId20V1
  {
    public string OperationId;
    public string CommandText;
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlConnectionCloseErrorId24V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlConnectionClosedId26
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlConnectionClosingId25V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlConnectionOpenErrorId23V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlConnectionOpenedId19
  {
    public string ConnectionId;
    public string ConnectionString;
  }

  /// <summary>
  /// The opening payloads of both SqlClient providers name their key ClientConnectionId, while the
  /// opened payloads (Id19, Id11) call it ConnectionId.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MicrosoftSqlClientSqlConnectionOpeningId22V1
  {
    public string ClientConnectionId;
    public string ConnectionString;
  }

  /// <summary>
  /// Same single OperationId field as the Microsoft SqlClient error and executed payloads.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlCommandErrorId18V1
  {
    public string OperationId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlCommandExecutedId17
  {
    public string OperationId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlCommandExecutingId16V1
  {
    public string OperationId;
    public string CommandText;
    public string ConnectionId;
  }

  /// <summary>
  /// The SqlClient close-error, closing, closed and open-error payloads are each one ConnectionId
  /// string, so only the event code tells them apart.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlConnectionCloseErrorId13V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlConnectionClosedId15
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlConnectionClosingId14V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlConnectionOpenErrorId12V1
  {
    public string ConnectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlConnectionOpenedId11
  {
    public string ConnectionId;
    public string ConnectionString;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SqlClientSqlConnectionOpeningId10V1
  {
    public string ClientConnectionId;
    public string ConnectionString;
  }
}
