/*
 * Recycles instances per source prefab, keyed by instance ID. Each prefab's list keeps objects in
 * use at the front and free ones in its last availableObjCount slots; Instantiate takes the first
 * free slot, creating an instance when none is free, and Destroy swaps a returned object into the
 * free region, deactivates it and parks it under a lazily created nullParent object. Objects the
 * pool did not create are destroyed by Unity instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    static Dictionary<int, List<UnityEngine.Object>> objSet = new Dictionary<int, List<UnityEngine.Object>>();
    /// <summary>
    /// Maps a pooled instance's ID to its prefab's ID, letting Destroy find the right list.
    /// </summary>
    static Dictionary<int, int> prefabForObj = new Dictionary<int, int>();
    static Dictionary<int, int> availableObjCount = new Dictionary<int, int>();
    static GameObject nullParent = null;

    static UnityEngine.Object CreateInstance(UnityEngine.Object prefab)
    {
        int key = prefab.GetInstanceID();

        UnityEngine.Object obj = UnityEngine.Object.Instantiate(prefab);
        objSet[key].Add(obj);
        availableObjCount[key] += 1;
        prefabForObj[obj.GetInstanceID()] = key;

        return obj;
    }


    public static UnityEngine.Object Instantiate(UnityEngine.Object prefab)
    {
        int key = prefab.GetInstanceID();

        List<UnityEngine.Object> list;
        if (objSet.ContainsKey(key) == false)
        {
            list = new List<UnityEngine.Object>(32);
            objSet[key] = list;
            availableObjCount[key] = 0;
        }
        else
        {
            list = objSet[key];
        }

        if (availableObjCount[key] == 0)        // no available object => create one
        {
            CreateInstance(prefab);
        }

        // First free slot, e.g. 5 entries with 2 free gives index 3, leaving 1 free.
        UnityEngine.Object obj = list[list.Count - availableObjCount[key]];
        availableObjCount[key] -= 1;

        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.SetActive(true);
            // The parent is left unchanged, so a reused object is still under nullParent.
            go.transform.localPosition = Vector3.zero;
        }

        return obj;
    }


    public static void Destroy(UnityEngine.Object obj)
    {
        if (nullParent == null)
            nullParent = new GameObject("nullParent");

        if (prefabForObj.ContainsKey(obj.GetInstanceID()))
        {
            int key = prefabForObj[obj.GetInstanceID()];

            List<UnityEngine.Object> list = objSet[key];

            int idx = list.IndexOf(obj);
            // Grows the free region by one and targets its new first slot, the last in-use
            // position.
            int idxTarget = list.Count - (availableObjCount[key] += 1);

            // swap
            UnityEngine.Object tmp = list[idx];
            list[idx] = list[idxTarget];
            list[idxTarget] = tmp;

            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.SetActive(false);
                go.transform.SetParent(nullParent.transform);
            }
        }
        else
        {
            UnityEngine.Object.Destroy(obj);
        }
    }


    public static void Clear()
    {

    }
}
