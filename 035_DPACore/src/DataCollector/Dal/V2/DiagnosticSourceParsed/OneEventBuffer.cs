/*
 * Groups one public field per event type from the V16 manifest-based parsed diagnostic-source
 * events, and adds a typed view of the event identifier held in the inherited SystemData. The
 * fields cover Entity Framework Core, SqlClient, Microsoft SqlClient, Dpa SQL and ASP.NET Core
 * controller, handler and view-component events. The class reads or writes none of those fields
 * itself; it only converts the raw id. A caller can check EventId to learn which kind of event the
 * buffer currently describes.
 */
using JetBrains.Timeline.EventLog.Converter.Events;
using V16 = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Diagnostics_DiagnosticSource_Parsed.V16;

namespace DPA.Core.DataCollector.Dal.V2.DiagnosticSourceParsed {
  /// <summary>
  /// Inherits SystemData from BufferBase, and the EventId property below depends on it. The fields
  /// have no initializers, so each holds its type's default value until code outside this class
  /// assigns it.
  /// </summary>
  public class OneEventBuffer : BufferBase {
    /// <summary>
    /// Fields are plain public members rather than properties, so callers read and write them
    /// directly. Their declaration order does not follow the numeric suffixes in their names, so
    /// nothing here should assume the fields are in id order.
    /// </summary>
    public V16.EfCoreSqlConnectionErrorId5V1 EfCoreSqlConnectionErrorId5V1;
    public V16.EfCoreSqlCommandExecutingId6V1 EfCoreSqlCommandExecutingId6V1;
    public V16.EfCoreSqlCommandExecutedId7 EfCoreSqlCommandExecutedId7;
    public V16.EfCoreSqlCommandErrorId8V1 EfCoreSqlCommandErrorId8V1;
    public V16.EfCoreSqlCommandDataReaderDisposingId9 EfCoreSqlCommandDataReaderDisposingId9;
    public V16.SqlClientSqlConnectionOpeningId10V1 SqlClientSqlConnectionOpeningId10V1;
    public V16.SqlClientSqlConnectionOpenedId11 SqlClientSqlConnectionOpenedId11;
    public V16.SqlClientSqlConnectionOpenErrorId12V1 SqlClientSqlConnectionOpenErrorId12V1;
    public V16.SqlClientSqlConnectionCloseErrorId13V1 SqlClientSqlConnectionCloseErrorId13V1;
    public V16.SqlClientSqlConnectionClosingId14V1 SqlClientSqlConnectionClosingId14V1;
    public V16.SqlClientSqlConnectionClosedId15 SqlClientSqlConnectionClosedId15;
    public V16.SqlClientSqlCommandExecutingId16V1 SqlClientSqlCommandExecutingId16V1;
    public V16.SqlClientSqlCommandExecutedId17 SqlClientSqlCommandExecutedId17;
    public V16.SqlClientSqlCommandErrorId18V1 SqlClientSqlCommandErrorId18V1;
    public V16.EfCoreSqlConnectionOpeningId1V1 EfCoreSqlConnectionOpeningId1V1;
    public V16.EfCoreSqlConnectionOpenedId2 EfCoreSqlConnectionOpenedId2;
    public V16.EfCoreSqlConnectionClosingId3V1 EfCoreSqlConnectionClosingId3V1;
    public V16.EfCoreSqlConnectionClosedId4 EfCoreSqlConnectionClosedId4;
    public V16.MicrosoftSqlClientSqlConnectionOpenedId19 MicrosoftSqlClientSqlConnectionOpenedId19;
    public V16.MicrosoftSqlClientSqlCommandExecutingId20V1 MicrosoftSqlClientSqlCommandExecutingId20V1;
    public V16.MicrosoftSqlClientSqlCommandExecutedId21 MicrosoftSqlClientSqlCommandExecutedId21;
    public V16.MicrosoftSqlClientSqlConnectionOpeningId22V1 MicrosoftSqlClientSqlConnectionOpeningId22V1;
    public V16.MicrosoftSqlClientSqlConnectionOpenErrorId23V1 MicrosoftSqlClientSqlConnectionOpenErrorId23V1;
    public V16.MicrosoftSqlClientSqlConnectionCloseErrorId24V1 MicrosoftSqlClientSqlConnectionCloseErrorId24V1;
    public V16.MicrosoftSqlClientSqlConnectionClosingId25V1 MicrosoftSqlClientSqlConnectionClosingId25V1;
    public V16.MicrosoftSqlClientSqlConnectionClosedId26 MicrosoftSqlClientSqlConnectionClosedId26;
    public V16.MicrosoftSqlClientSqlCommandErrorId27V1 MicrosoftSqlClientSqlCommandErrorId27V1;
    public V16.DpaSqlConnectionOpenedId28 DpaSqlConnectionOpenedId28;
    public V16.DpaSqlConnectionClosedId29 DpaSqlConnectionClosedId29;
    public V16.DpaSqlCommandExecutingId30 DpaSqlCommandExecutingId30;
    public V16.DpaSqlCommandExecutedId31 DpaSqlCommandExecutedId31;
    public V16.DpaSqlCommandDataReaderDisposingId32 DpaSqlCommandDataReaderDisposingId32;
    public V16.AspNetCoreAfterControllerActionMethodId33 AspNetCoreAfterControllerActionMethodId33;
    public V16.AspNetCoreBeforeControllerActionMethodId34 AspNetCoreBeforeControllerActionMethodId34;
    public V16.AspNetCoreAfterHandlerMethodId35 AspNetCoreAfterHandlerMethodId35;
    public V16.AspNetCoreBeforeHandlerMethodId36 AspNetCoreBeforeHandlerMethodId36;
    public V16.AspNetCoreAfterViewComponentId37 AspNetCoreAfterViewComponentId37;
    public V16.AspNetCoreBeforeViewComponentId38 AspNetCoreBeforeViewComponentId38;
    
    /// <summary>
    /// Recomputed on each read from SystemData.EventId with a single cast, and nothing is cached.
    /// If SystemData changes, the next read reflects the new event at once.
    /// </summary>
    public V16.EventId EventId {
      get {
        return (V16.EventId) this.SystemData.EventId;
      }
    }
  }
}
