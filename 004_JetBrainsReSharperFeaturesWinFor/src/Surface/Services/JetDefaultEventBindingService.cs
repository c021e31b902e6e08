/*
 * Implements event binding for a design surface, where each handler is a name stored per component
 * in its site's dictionary service. The property grid sees every event as a string property
 * through EventPropertyDescriptor. Setting a non-empty name raises change notifications and, if
 * the name is new, fires the generate signal. ShowCode for a component and event fires the show
 * signal with the bound name. The set of known names starts from the handlers passed in and grows
 * as new names are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// Binds component events to handler methods by name. The names live with each component's site; a new name
  /// asks the IDE to generate the method, and showing a handler asks the IDE to navigate to it.
  /// </summary>
  public class JetDefaultEventBindingService : IEventBindingService
  {
    private readonly IServiceProvider myServiceProvider;
    /// <summary>
    /// Names of handler methods known to exist. They are used for uniqueness, for the
    /// compatible-methods list and to decide whether to ask for generation.
    /// </summary>
    private readonly HashSet<string> myHandlers;
    private readonly ISignal<string> myGenerateEventHandler;
    private readonly ISignal<string> myShowEventHandler;
    private readonly ILogger myLogger;

    public JetDefaultEventBindingService(IServiceProvider serviceProvider, string[] existingHandlers, ISignal<string> generateEventHandler,
      ISignal<string> showEventHandler, ILogger logger)
    {
      myServiceProvider = serviceProvider;
      myHandlers = new HashSet<string>(existingHandlers);
      myGenerateEventHandler = generateEventHandler;
      myShowEventHandler = showEventHandler;
      myLogger = logger;
    }

    /// <summary>"component_Event", numbered when a method of that name exists.</summary>
    public string CreateUniqueMethodName(IComponent component, EventDescriptor e)
    {
      // A component without a site gives an empty prefix, e.g. "_Click".
      var name = $"{component.Site?.Name}_{e.Name}";
      var unique = name;
      // Suffixes start at 1: with button1_Click and button1_Click1 known, the result is
      // button1_Click2.
      for (var i = 1; myHandlers.Contains(unique); i++)
        unique = name + i;
      return unique;
    }

    /// <summary>
    /// Every known handler is offered, whatever the event's signature.
    /// </summary>
    public ICollection GetCompatibleMethods(EventDescriptor e) => myHandlers.ToList();

    public EventDescriptor? GetEvent(PropertyDescriptor property) => (property as EventPropertyDescriptor)?.Event;

    public PropertyDescriptorCollection GetEventProperties(EventDescriptorCollection events) =>
      new(events.Cast<EventDescriptor>().Select(GetEventProperty).ToArray());

    public PropertyDescriptor GetEventProperty(EventDescriptor e) => new EventPropertyDescriptor(e, this);

    /// <summary>
    /// Navigation without a component and event is not supported, and both overloads report false.
    /// </summary>
    public bool ShowCode() => false;

    public bool ShowCode(int lineNumber) => false;

    public bool ShowCode(IComponent component, EventDescriptor e)
    {
      // No bound name, or no dictionary service on the site, leaves nothing to navigate to.
      if (GetEventProperty(e).GetValue(component) is not string handler)
        return false;
      myShowEventHandler.Fire(handler);
      return true;
    }

    private void OnHandlerSet(string handler)
    {
      // Only names not yet known trigger generation. Binding an existing handler, or a second
      // event to the same name, fires nothing.
      if (!myHandlers.Add(handler))
        return;
      myLogger.Verbose($"Generating event handler {handler}");
      myGenerateEventHandler.Fire(handler);
    }

    /// <summary>An event shown as a property whose value is the handler's name.</summary>
    private sealed class EventPropertyDescriptor : PropertyDescriptor
    {
      private readonly JetDefaultEventBindingService myService;

      /// <summary>
      /// The base copies the event's name and attributes into this property descriptor.
      /// </summary>
      public EventPropertyDescriptor(EventDescriptor e, JetDefaultEventBindingService service) : base(e, null)
      {
        Event = e;
        myService = service;
      }

      public EventDescriptor Event { get; }

      public override Type ComponentType => Event.ComponentType;

      public override Type PropertyType => typeof(string);

      public override bool IsReadOnly => false;

      /// <summary>
      /// A bound name makes the event resettable and serialized; resetting sets the name to null.
      /// </summary>
      public override bool CanResetValue(object component) => GetValue(component) != null;

      public override void ResetValue(object component) => SetValue(component, null);

      public override bool ShouldSerializeValue(object component) => CanResetValue(component);

      /// <summary>
      /// A missing site or dictionary gives null, which shows as no handler.
      /// </summary>
      public override object? GetValue(object component) => Handlers(component)?[Event.Name] as string;

      public override void SetValue(object component, object? value)
      {
        var handlers = Handlers(component);
        // Without a dictionary the value is dropped, and no change notifications are raised.
        if (handlers == null)
          return;
        var changeService = myService.myServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
        var oldValue = handlers[Event.Name];
        // Raising changing and then changed around the write lets IComponentChangeService
        // listeners see both the old and the new name.
        changeService?.OnComponentChanging(component, this);
        handlers[Event.Name] = value;
        changeService?.OnComponentChanged(component, this, oldValue, value);
        // Null or empty names clear the binding without asking for generation.
        if (value is string handler && handler.Length > 0)
          myService.OnHandlerSet(handler);
      }

      /// <summary>The handler names of the component, kept in its site's dictionary.</summary>
      private static Hashtable? Handlers(object component)
      {
        // The table is stored under the descriptor type in the site's dictionary, so all events of
        // one component share one table keyed by event name.
        if ((component as IComponent)?.Site?.GetService(typeof(IDictionaryService)) is not IDictionaryService dictionary)
          return null;
        // The table is created on first access, even when that access is only a read.
        if (dictionary.GetValue(typeof(EventPropertyDescriptor)) is not Hashtable handlers)
          dictionary.SetValue(typeof(EventPropertyDescriptor), handlers = new Hashtable());
        return handlers;
      }
    }
  }
}
