// Plays the IDE's part for the plug-ins and libraries: one job per command, each job a class in Jobs/.
using System;
using System.Linq;

namespace Host
{
  public interface IHostJob
  {
    string Name { get; }
    string Usage { get; }
    int Run(string[] args);
  }

  public static class Program
  {
    public static int Main(string[] args)
    {
      var jobs = typeof(Program).Assembly.GetTypes()
        .Where(t => typeof(IHostJob).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
        .Select(t => (IHostJob) Activator.CreateInstance(t)!)
        .OrderBy(j => j.Name).ToList();
      var job = args.Length > 0 ? jobs.FirstOrDefault(j => j.Name == args[0]) : null;
      if (job == null)
      {
        Console.Error.WriteLine("usage: Host <job> [args]");
        foreach (var j in jobs) Console.Error.WriteLine($"  {j.Name} {j.Usage}");
        return 1;
      }
      return job.Run(args.Skip(1).ToArray());
    }
  }
}
