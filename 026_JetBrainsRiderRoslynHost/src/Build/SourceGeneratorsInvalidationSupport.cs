/*
 * Shuts down the shared VBCSCompiler server before a rebuild when a requested project's analyzer
 * references point at the output of any project in the solution, so the next compile starts a
 * fresh compiler server. HandleBuildRequest checks a registry flag, the request kind and the
 * toolsets. HaveTransitiveAnalyzerReferenceToProjectInSolution compares analyzer locations with
 * every project's output paths under the solution read lock. ShutDownVbcsCompiler then runs the
 * dotnet CLI with the compiler DLL and a shutdown switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Diagnostics;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.BuildTools;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Features.SolutionBuilder;
using JetBrains.RdBackend.Common.Features.Settings;
using JetBrains.Util;

namespace JetBrains.Rider.Roslyn.Host.Build
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  [ZoneMarker(typeof(IRiderFeatureZone))]
  public class SourceGeneratorsInvalidationSupport : ISourceGeneratorsInvalidationSupport
  {
    /// <summary>
    /// Upper bound on how long the shutdown child process may run.
    /// </summary>
    private static readonly TimeSpan ourDefaultTimeout = TimeSpan.FromMinutes(1);
    
    private readonly ILogger myLogger;
    private readonly ISolutionToolset mySolutionToolset;
    private readonly ISolution mySolution;
    private readonly IdeaRegistry myIdeaRegistry;
    private readonly IShellLocks myLocks;

    public SourceGeneratorsInvalidationSupport(ILogger logger, ISolutionToolset solutionToolset, ISolution solution,
      IdeaRegistry ideaRegistry)
    {
      myLogger = logger;
      mySolutionToolset = solutionToolset;
      mySolution = solution;
      myIdeaRegistry = ideaRegistry;
      // Kept so the analyzer scan can run under the solution's read lock.
      myLocks = mySolution.Locks;
    }
    
    public void HandleBuildRequest(SolutionBuilderRequest builderRequest)
    {
      // Registry switch: when false, nothing else runs, not even the toolset lookups.
      if (!myIdeaRegistry.GetBoolean("rider.restart.vbcs.compiler.on.rebuild"))
      {
        myLogger.Trace("RestartVBCSCompilerOnRebuild is disabled");
        return;
      }
      
      var buildTool = mySolutionToolset.GetBuildTool();
      var coreToolset = mySolutionToolset.GetDotNetCoreToolset();
      // Only rebuild targets qualify. A plain build, a missing build tool or a missing .NET Core
      // toolset all fall to the trace branch, because the shutdown step needs the tool directory
      // for the DLL path and the CLI executable.
      bool isRebuild = builderRequest.BuildSessionTarget is RebuildTarget;
      if (isRebuild && buildTool != null && coreToolset != null)
      {
        // Only the requested projects' analyzers are inspected, but they are matched against the
        // outputs of all solution projects.
        var haveTransitiveAnalyzerReferenceToProjectInSolution = HaveTransitiveAnalyzerReferenceToProjectInSolution(builderRequest.RequestedProjects.Select(p => p.Project));
        if (haveTransitiveAnalyzerReferenceToProjectInSolution)
          ShutDownVbcsCompiler(buildTool, coreToolset);
        else
          myLogger.Trace($"Projects doesn't contain transitive analyzer references");
      }
      else
      {
        myLogger.Trace("VBCSCompiler is not going to be killed on task {0}. {1} {2}", builderRequest.BuildSessionTarget,
          buildTool, coreToolset);
      }
    }

    private void ShutDownVbcsCompiler(IBuildTool buildTool, DotNetCoreToolset coreToolset)
    {
      // The server DLL is looked for under the build tool's Roslyn/bincore folder; if it is
      // absent, a warning is logged and no process starts.
      var vbcsCompiler = Path.Combine(buildTool.Directory.FullPath, "Roslyn", "bincore", "VBCSCompiler.dll");
      if (File.Exists(vbcsCompiler))
      {
        var commandLink = new CommandLineBuilderJet();
        commandLink.AppendFileName(vbcsCompiler);
        commandLink.AppendSwitch("-shutdown");
        // Output logging of the child is off, and a nonzero exit code only produces a warning, so
        // the build request goes on either way.
        var exitCode = InvokeChildProcess.InvokeChildProcessIntoLogger(coreToolset.Cli.ExePath.ToNativeFileSystemPath(), commandLink, LoggingLevel.OFF, ourDefaultTimeout);
        if (exitCode != 0)
          myLogger.Warn($"Unable to shutdown VBCSCompiler, exit code {exitCode}");
        else
          myLogger.Trace("VBCSCompiler has been killed");
      }
      else
        myLogger.Warn("VBCSCompiler.dll does not exists");
    }

    private bool HaveTransitiveAnalyzerReferenceToProjectInSolution(IEnumerable<IProject> projects)
    {
      // The output location set is built once per call, inside the same read lock as the scan.
      return myLocks.ExecuteWithReadLock(() =>
      {
        var projectsInSolutionOutputLocations = GetProjectsInSolutionOutputLocations();
        foreach (var project in projects)
        {
          var targetFrameworkIds = project.TargetFrameworkIds;
          foreach (var targetFrameworkId in targetFrameworkIds)
          {
            var analyzers = project.GetAnalyzerReferences(targetFrameworkId);
            foreach (var analyzer in analyzers)
            {
              var analyzerPath = analyzer.Location;
              // Returns at the first match. For example, a requested project whose analyzer for
              // any target framework is another solution project's output DLL yields true.
              if (projectsInSolutionOutputLocations.Contains(analyzerPath))
                return true;
            }
          }
        }

        return false;
      });
    }

    private HashSet<VirtualFileSystemPath> GetProjectsInSolutionOutputLocations()
    {
      var projects = mySolution.GetAllProjects();
      // The capacity is the project count, but each project adds one path per target framework, so
      // the set may grow; equal paths collapse into one entry.
      var solutionProjectsOutputLocations = new HashSet<VirtualFileSystemPath>(projects.Count);
      foreach (var project in projects)
      {
        var targetFrameworkIds = project.TargetFrameworkIds;
        foreach (var targetFrameworkId in targetFrameworkIds)
          solutionProjectsOutputLocations.Add(project.GetOutputFilePath(targetFrameworkId));
      }

      return solutionProjectsOutputLocations;
    }
  }
}
