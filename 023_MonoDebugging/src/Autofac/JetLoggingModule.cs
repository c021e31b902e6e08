/*
 * Autofac module that hooks the preparing and activated events of every component registration.
 * After activation it sets each public, writable, non-indexer property whose type is exactly
 * ILogger to a logger for the instance's runtime type.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using JetBrains.Util;
using Logger = JetBrains.Util.Logging.Logger;

namespace Mono.Debugging.Autofac
{
  public partial class JetLoggingModule : global::Autofac.Module
  {
    public static readonly JetLoggingModule Instance = new JetLoggingModule();

    protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
    {
      registration.Preparing += OnComponentPreparing;
      registration.Activated += (sender, e) => InjectLoggerProperties(e.Instance);
    }

    private static void InjectLoggerProperties(object instance)
    {
      var t = instance.GetType();

      // Get all the properties on the object that are
      // public, writable, of type ILogger, and not indexers.
      var loggerProperties = from p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                             where p.PropertyType == typeof(ILogger) && p.CanWrite && p.GetIndexParameters().Length == 0
                             select p;

      // Set the properties located.
      foreach (var propToSet in loggerProperties)
      {
        // The logger is keyed by the concrete class, not the resolved service, so a component
        // resolved through an interface still logs under its class.
        propToSet.SetValue(instance, GetLogger(t), null);
      }
    }

    private static ILogger GetLogger(Type t) => Logger.GetLogger(t);
  }
}
