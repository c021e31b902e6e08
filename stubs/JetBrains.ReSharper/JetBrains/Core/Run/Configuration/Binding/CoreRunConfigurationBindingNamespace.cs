// Stands in for the IDE's run-configuration binding namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Core.Run.Configuration.Binding
{
  public static class CoreRunConfigurationBindingNamespace
  {
  }
}
