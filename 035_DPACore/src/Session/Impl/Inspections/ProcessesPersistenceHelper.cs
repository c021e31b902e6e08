/*
 * Reads the list of launched processes from process storage and turns each stored string id into
 * its text with the string storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using DPA.Core.Storage;
using JetBrains.Common.Util;
using JetBrains.Util;

namespace DPA.Core.Session.Impl.Inspections
{
  public class ProcessesPersistenceHelper
  {
    [NotNull]
    private readonly IProcessesStorage myProcessesStorage;
    [NotNull]
    private readonly IStringStorage myStringStorage;

    public ProcessesPersistenceHelper([NotNull] IProcessesStorage processesStorage, [NotNull] IStringStorage stringStorage)
    {
      myProcessesStorage = processesStorage ?? throw new ArgumentNullException("processesStorage");
      myStringStorage = stringStorage ?? throw new ArgumentNullException("stringStorage");
    }

    public IReadOnlyList<string> GetLaunchedProcesses()
    {
      // Select maps each id through LoadString, and the result is gathered into a read-only list
      // in storage order.
      return myProcessesStorage.GetLaunchedProcesses().Select(myStringStorage.LoadString).ToReadonlyList();
    }
  }
}
