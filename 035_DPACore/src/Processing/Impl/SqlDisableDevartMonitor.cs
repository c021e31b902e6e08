/*
 * Tracks which projects of the solution reference the Devart.Data assembly and publishes whether
 * any do through IsSqlDisabled. When the scope runner runs, it builds a project-model change
 * visitor and subscribes it to solution changes for the given lifetime. It then scans every
 * project and target framework for an existing reference. Both paths update one counting set of
 * persistent project IDs, and after each update the property is recomputed as true whenever that
 * set is non-empty.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.changes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Utils;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Model2.References;
using JetBrains.Util;
using JetBrains.Util.Collections;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation;

namespace DPA.Core.Processing.Impl
{
  // do not remove, used in Component model
  [UsedImplicitly]
  public class SqlDisableDevartMonitor : ISqlDisableDevartMonitor
  {
    private static readonly AssemblyNameInfo ourDevartAssemblyNameInfo = AssemblyNameInfo.Parse("Devart.Data");
    public IProperty<bool> IsSqlDisabled { get; }
    /// <summary>
    /// Counts entries per project ID. The initial scan adds one entry per target framework that
    /// references the assembly, so a project with two such frameworks starts at two; one removed
    /// reference leaves it at one, and the project is still counted.
    /// </summary>
    private readonly CountingSet<string> myReferencesByProjects = new CountingSet<string>();

    public SqlDisableDevartMonitor([NotNull] ISolution solution, [NotNull] ChangeManager changeManager,
      [NotNull] IShellLocks locks, [NotNull] IScopeRunner scopeRunner, Lifetime lifetime)
    {
      // ReSharper disable once JoinNullCheckWithUsage
      if (locks == null)
      {
        throw new ArgumentNullException(nameof(locks));
      }
      IsSqlDisabled = new Property<bool>("SqlDisableDevartMonitor.IsSqlDisabled");
      scopeRunner.OnRun(() => {
        var visitor = new RecursiveProjectModelChangeDeltaVisitor(
          change => {
            if (!change.IsAdded && !change.IsRemoved) return;
            if (!(change is ProjectReferenceChange projectReferenceChange)) return;
            if (!(projectReferenceChange.ProjectToModuleReference is IProjectToAssemblyReference referenceToAssembly)) return;
            var devartNameInfo = referenceToAssembly.ReferenceTarget.AssemblyName;
            // Only the simple assembly name is compared, so a reference to any version of the
            // assembly matches.
            if (devartNameInfo.Name != ourDevartAssemblyNameInfo.Name) return;
            var project = referenceToAssembly.GetProject();
            if (project == null) return;
            var id = project.GetPersistentID();
            if (change.IsAdded) {
              myReferencesByProjects.Add(id);
            } else {
              myReferencesByProjects.Remove(id);
            }
            IsSqlDisabled.Value = !myReferencesByProjects.IsEmpty();
          },
          change => {
            if(!change.IsRemoved) return;
            if(!(change.ProjectItem is IProject project)) return;
            // A removed project drops all its counts at once, whatever number of references it had
            // accumulated.
            myReferencesByProjects.RemoveAll(project.GetPersistentID());
            IsSqlDisabled.Value = !myReferencesByProjects.IsEmpty();
          });
        changeManager.Changed.Advise(lifetime, args => {
          var projectModelChange = args.ChangeMap.GetChange<ProjectModelChange>(solution);
          projectModelChange?.Accept(visitor);
        });
        foreach (var project in solution.GetAllProjects())
        {
          foreach (var targetFrameworkId in project.TargetFrameworkIds)
          {
            if (!ReferencedAssembliesService.IsProjectReferencingAssemblyByName(
              project, targetFrameworkId, ourDevartAssemblyNameInfo, out _)) continue;
            // devart assembly
            myReferencesByProjects.Add(project.GetPersistentID());
          }
        }
        IsSqlDisabled.Value = !myReferencesByProjects.IsEmpty();
      });
    }
  }
}
