// Stands in for the IDE's quick fix of a highlighting: the bulb menu items it offers while it is available.
using System.Collections.Generic;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.Util;

namespace JetBrains.ReSharper.Feature.Services.QuickFixes;

public interface IQuickFix
{
  IEnumerable<IntentionAction> CreateBulbItems();

  bool IsAvailable(IUserDataHolder cache);
}
