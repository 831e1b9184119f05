using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent service locator keyed by type name, so two types sharing a simple name collide.
/// </summary>
public class GlobalServices : MonoBehaviour
{
    public static GlobalServices instance;
    Dictionary<string, IService> services = new Dictionary<string, IService>();
    [SerializeField]
    List<GameObject> prefabsToSpawn;
    public Action HideMenus;

    private void Awake()
    {
        // A second copy loaded later destroys itself, keeping the first instance and its
        // registrations.
        if (instance)
        {
            Destroy(gameObject);
            // Return so the duplicate never spawns its prefabs.
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        // Spawned prefabs are parented here, so they survive scene loads with this object;
        // services register from their own Awake.
        foreach (GameObject prefab in prefabsToSpawn)
            Instantiate(prefab, transform);
    }

    /// <summary>
    /// Retrieves the requested Service.
    /// </summary>
    /// <typeparam name="T">The type of service to access.</typeparam>
    public T Get<T>() where T : IService
    {
        // Lookup uses the requested type, so a service registered as a subclass or interface is
        // only found under that exact type.
        string key = typeof(T).Name;
        if (!services.ContainsKey(key))
        {
            Debug.LogError($"Error: Trying to get service of type {key} but there are none.");
            // A missing service is a setup error: it is logged, then thrown rather than returning
            // null.
            throw new InvalidOperationException();
        }

        return (T)services[key];
    }

    /// <summary>
    /// Registers a Service.
    /// </summary>
    /// <typeparam name="T">The type of service to register.</typeparam>
    /// <param name="service">Instance of Service.</param>
    public void Add<T>(T service) where T : IService
    {
        string key = typeof(T).Name;
        // Duplicates are ignored with an error; the first registration wins.
        if (!services.ContainsKey(key))
        {
            services.Add(key, service);
        }
        else
        {
            Debug.LogError($"Error: Trying to add {service} but locator already contains {services[key]}.");
        }
    }

    /// <summary>
    /// Unregister a Service.
    /// </summary>
    /// <param name="typeName">Name identifier of type.</param>
    public void Remove(string typeName)
    {
        if (services.ContainsKey(typeName))
        {
            services.Remove(typeName);
        }
        else
        {
            Debug.LogError($"Error: Trying to remove service named {typeName} but there are none.");
        }
    }

    /// <summary>
    /// Unregister a Service.
    /// </summary>
    /// <typeparam name="T">The type of service to unregister.</typeparam>
    /// <param name="service">Instance of service.</param>
    public void Remove<T>(T service) where T : IService
    {
        string key = typeof(T).Name;
        // Checks the instance but removes by type name, so a different instance registered under
        // the same name is also removed.
        if (services.ContainsValue(service))
        {
            services.Remove(key);
        }
        else
        {
            Debug.LogError($"Error: Trying to remove service {service} but it's not found.");
        }
    }
}
