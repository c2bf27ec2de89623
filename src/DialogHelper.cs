/*
 * Reads a named public property from any object by reflection, and caches dialog prefabs loaded
 * from Resources by path so repeated lookups reuse the first loaded GameObject.
 */
using UnityEngine;

public static class DialogHelper
{
    // Method to retrieve parameters using C# reflection
    public static T GetParameter<T>(object parameters, string propertyName)
    {
        var parametersType = parameters.GetType();
        var propertyInfo = parametersType.GetProperty(propertyName);
        if (propertyInfo != null)
        {
            var value = propertyInfo.GetValue(parameters, null);
            return (T)value;
        }
        // A missing property yields the type's default, such as 0 for int or null for a reference
        // type.
        return default(T);
    }
    public static UnityEngine.GameObject LoadDialogPrefab(string prefabStr)
    {
        UnityEngine.GameObject dialogPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>(prefabStr);
        // Add throws when the key is already cached, so repeat requests should go through
        // GetDialogPrefab. A null result from a failed load is cached as well and returned on
        // later lookups.
        _preloadedDialogPrefabs.Add(prefabStr, dialogPrefab);
        return dialogPrefab;
    }
    public static UnityEngine.GameObject GetDialogPrefab(string prefabStr)
    {
        UnityEngine.GameObject dialogPrefab;
        if (!_preloadedDialogPrefabs.TryGetValue(prefabStr, out dialogPrefab)) // if lookup fails, then load prefab using Resources.Load
        {
            dialogPrefab = LoadDialogPrefab(prefabStr);
        }
        return dialogPrefab;
    }
    public static System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> _preloadedDialogPrefabs = new System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>();
}
