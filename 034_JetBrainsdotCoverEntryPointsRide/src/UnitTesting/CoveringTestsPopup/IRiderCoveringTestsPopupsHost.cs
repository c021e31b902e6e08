/*
 * Declares a host that shows covering-tests popups either at an editor offset or in a given popup
 * window context. Tests are supplied as deferred getters, each yielding pairs of test element and
 * session, and the covered entity name may be null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Model.Popups;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CoveringTestsPopup
{
    internal delegate IEnumerable<Pair<IUnitTestElement, IUnitTestSession>> TestsGetter();

    internal interface IRiderCoveringTestsPopupsHost
    {
        void ShowPopupInEditor([CanBeNull] string coveredEntityName, int editorOffset, params TestsGetter[] testsGetters);
        void ShowPopupWithContext([CanBeNull] string coveredEntityName, RdPopupWindowContextBase windowContext, params TestsGetter[] testsGetters);
    }
}
