/*
 * Keeps a process-wide list of behaviours that register themselves and searches it by type, so
 * subclasses match too. A single lookup gives the earliest registered match. A duplicate
 * registration adds a second entry, which one Unregister call won't clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ObjectsRegistry
{
    private static readonly List<MonoBehaviour> _objects = new List<MonoBehaviour>();

    public static void Register(MonoBehaviour obj) => _objects.Add(obj);

    public static void Unregister(MonoBehaviour obj) => _objects.Remove(obj);

    public static bool TryGetObjectOfType(Type type, out MonoBehaviour obj)
    {
        obj = _objects.Find(type.IsInstanceOfType);
        return obj != null;
    }

    /// <summary>
    /// The list is empty, never null, when none is registered.
    /// </summary>
    public static bool TryGetObjectsOfType(Type type, out List<MonoBehaviour> objects)
    {
        objects = _objects.FindAll(type.IsInstanceOfType);
        return objects.Count > 0;
    }
}
