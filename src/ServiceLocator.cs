/*
 * Scene-wide registry of services keyed by the short name of the type argument, reached through
 * the static instance set in Awake. Add logs and ignores a second service under the same name, and
 * Get logs and throws when none exists. Because the key comes from the generic argument, a service
 * added as its concrete type has to be fetched by that same type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServiceLocator : MonoBehaviour
{
    private readonly Dictionary<string, IService> services = new();

    public static ServiceLocator instance { get; private set; }

    private void Awake()
    {
        // Whichever locator wakes last becomes the instance.
        instance = this;
    }

    public T Get<T>() where T : IService
    {
        // Uses Name, not FullName, so same-named types in different namespaces share one key.
        var typeName = typeof(T).Name;
        if (services.ContainsKey(typeName))
            return (T)services[typeName];

        Debug.LogError("Error: Trying to get service of type " + typeName + " but there are none.");
        throw new InvalidOperationException();
    }

    public void Add<T>(T service) where T : IService
    {
        var typeName = typeof(T).Name;
        if (!services.ContainsKey(typeName))
            services.Add(typeName, service);
        else
            Debug.LogError(string.Format("Error: Trying to add {0} but locator already contains {1}.", service,
                                         services[typeName]));
    }

    /// <summary>
    /// The string overload lets a caller remove a service by name without holding the object.
    /// </summary>
    public void Remove(string typeName)
    {
        if (services.ContainsKey(typeName))
            services.Remove(typeName);
        else
            Debug.LogError("Error: Trying to remove service named " + typeName + " but there are none.");
    }

    public void Remove<T>(T service) where T : IService
    {
        var typeName = typeof(T).Name;
        if (services.ContainsValue(service))
            services.Remove(typeName);
        else
            Debug.LogError(string.Format("Error: Trying to remove service {0} but it's not found.", service));
    }
}
