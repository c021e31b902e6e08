/*
 * Sets filters on one snapshot's view: a merged function root, a nullable model range, the
 * analysis subject, UI freeze and thread state; three setters return a bool.
 */
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Transforms;

namespace JetBrains.DotTrace.Api.Viewer;

public interface IFiltersControllerApi
{
    void SetMergedFunctionRoot(FunctionUIDm fuid);

    void SetRangeFilter(ModelRange? range);

    bool SetAnalysisSubjectFilter(AnalysisSubject subject);

    bool SetUiFreezeFilter(bool isEnabled);

    bool SetThreadStateFilter(ThreadState state);
}
