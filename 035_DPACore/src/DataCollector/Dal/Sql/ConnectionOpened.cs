/*
 * Value record of the provider type, thread, connection ID and connection string, stored exactly
 * as given.
 */
using System;
using DPA.Core.DataCollector.Dal.Sql;

namespace DPA.Core.DataCollector.Dal.Sql;

public readonly record struct ConnectionOpened(SqlProviderType SqlProviderType, uint ThreadId, Guid ConnectionId,
                                               string ConnectionString);
