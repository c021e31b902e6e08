/*
 * Answers two frontend dump requests by forwarding each into the Roslyn model through the facade
 * and returning the resulting text. Both handlers are registered once in the constructor, and each
 * call runs inside ScopeModelAsync. When that scoped call yields null, the fixed not-ready message
 * is returned instead, so the frontend always receives a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd.Tasks;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using JetBrains.Rider.Roslyn.Host.Presenters.Base;
using JetBrains.Rider.Roslyn.Host.Util;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host.Facade;

namespace JetBrains.Rider.Roslyn.Host.Presenters
{
    [SolutionComponent]
    public class DumpPresenter : BasePresenter
    {
        /// <summary>
        /// Returned in place of a null result from either dump, so the frontend gets readable text
        /// rather than null.
        /// </summary>
        private const string RoslynIsNotReady = "Roslyn is not ready";
        private readonly IRoslynFacade myRoslynFacade;
        
        public DumpPresenter(SolutionModel solutionModel, IRoslynFacade roslynFacade) : base(solutionModel)
        {
            myRoslynFacade = roslynFacade;
            FrontendModel.DumpProjectModel.SetAsync(DumpProjectModel);
            FrontendModel.DumpDocuments.SetAsync(DumpDocuments);
        }

        private async Task<string> DumpProjectModel(Lifetime lifetime, Unit d)
        {
            return
                (await myRoslynFacade.ScopeModelAsync(lifetime,
                    (lt, model) => model.Dump.Value.DumpProjectModel.Start(lt, Unit.Instance).AsTask()))
                ?? RoslynIsNotReady;
        }

        /// <summary>
        /// The document list goes into ScopeModelAsync as its own argument and reaches the model's
        /// DumpDocuments call as d, unchanged.
        /// </summary>
        private async Task<string> DumpDocuments(Lifetime lifetime, List<string> documents)
        {
            return
                (await myRoslynFacade.ScopeModelAsync(lifetime,
                    documents,
                    async (lt, model, d) => await model.Dump.Value.DumpDocuments.Start(lt, d).AsTask()))
                ?? RoslynIsNotReady;
        }
    }
}
