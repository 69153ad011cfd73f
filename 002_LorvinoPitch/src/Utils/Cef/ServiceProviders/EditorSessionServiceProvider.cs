/*
 * Resolves editor service providers by name and caches each one per instance. GetServiceProvider
 * checks the cache first. On a miss it maps the name to an interface type in the assembly that
 * holds IEditorServiceProviderBase and asks GetInstance to build it.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class EditorSessionServiceProvider : IEditorSessionServiceProvider
  {
    private readonly Dictionary<string, IEditorServiceProviderBase> serviceProviders;

    public EditorSessionServiceProvider()
    {
      serviceProviders = new Dictionary<string, IEditorServiceProviderBase>();
    }

    public IEditorServiceProviderBase GetServiceProvider(string serviceName)
    {
      IEditorServiceProviderBase serviceProvider;
      // Keys are the names as passed, so lookups are case-sensitive, and a null name makes
      // TryGetValue throw.
      if (serviceProviders.TryGetValue(serviceName, out serviceProvider))
      {
        return serviceProvider;
      }
      // For example, "LoggerProvider" looks up Lorvino.Pitch.Utils.Cef.Generated.ILoggerProvider.
      // An unknown name returns null and is not cached, so the reflection lookup runs again on the
      // next call.
      var type = typeof(IEditorServiceProviderBase).Assembly.
        GetType("Lorvino.Pitch.Utils.Cef.Generated.I" + serviceName);
      if (type != null)
      {
        serviceProvider = GetInstance(type);
        // A null from GetInstance is cached too, and later calls return that null without
        // retrying.
        serviceProviders[serviceName] = serviceProvider;
      }
      return serviceProvider;
    }

    public virtual IEditorServiceProviderBase GetInstance(System.Type type)
    {
      // ReSharper disable once AssignNullToNotNullAttribute
      return IoC.GetInstance(type, null) as IEditorServiceProviderBase;
    }
  }
}
