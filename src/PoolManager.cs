/*
 * Reuses instances per prefab: the dictionary maps each prefab transform to every instance made
 * from it. Awake sets the static instance and pre-creates PreSpawnAmount inactive copies of each
 * listed prefab under this object. Spawn reuses an inactive copy or instantiates a new one, places
 * and activates it, and can attach a Despawn timer. Despawn deactivates the object and by default
 * parents it back here, which makes it available again. The pool lists only ever grow.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    private Dictionary<Transform, List<Transform>> objectPool = new Dictionary<Transform, List<Transform>>();

    public int PreSpawnAmount;
    public Transform[] PrespawnObject;

    public static PoolManager instance;

    void Awake()
    {
        instance = this;

        //Create an object pool based on prespawn
        for (int i = 0; i < PrespawnObject.Length; i++)
        {
            // Dictionary.Add throws if the same prefab appears twice in PrespawnObject.
            objectPool.Add(PrespawnObject[i], new List<Transform>());

            for (int j = 0; j < PreSpawnAmount; j++)
            {
                Transform tempSpawn = Instantiate(PrespawnObject[i]);
                tempSpawn.gameObject.SetActive(false);
                tempSpawn.parent = transform;
                objectPool[PrespawnObject[i]].Add(tempSpawn);
            }
        }
    }

    public Transform Spawn(Transform obj, Vector3 pos, Quaternion rot)
    {
        // Passing the prefab itself as the parent leaves the parent unchanged; see the check
        // further down.
        return Spawn(obj, pos, rot, obj.transform, 0);
    }

    public Transform Spawn(Transform obj, Vector3 pos, Quaternion rot, Transform parent)
    {
        return Spawn(obj, pos, rot, parent, 0);
    }

    public Transform Spawn(Transform obj, Vector3 pos, Quaternion rot, Transform parent, float lifetime)
    {
        if (obj == null)
        { return null; }

        Transform spawnObj = null;

        // Create a new object pool if there's not found on current pool
        if (!objectPool.ContainsKey(obj))
        {
            objectPool.Add(obj, new List<Transform>());
        }

        // Check for available objects
        for (int i = 0; i < objectPool[obj].Count; i++)
        {
            if (!objectPool[obj][i].gameObject.activeSelf)
            {
                spawnObj = objectPool[obj][i];
            }
        }

        //if there's no available object, create a new one
        if (spawnObj == null)
        {
            // A new instance goes into the pool, so after Despawn it can be reused.
            spawnObj = Instantiate(obj);
            objectPool[obj].Add(spawnObj);
        }

        spawnObj.position = pos;
        spawnObj.rotation = rot;

        //set parent unless the prefab itself was passed as parent
        if (parent != obj.transform)
        {
            spawnObj.parent = parent;
        }

        spawnObj.gameObject.SetActive(true);

        // A lifetime above 0 reuses or adds a Despawn component and passes it the lifetime. A
        // lifetime of 0 attaches nothing.
        if (lifetime > 0)
        {
            Despawn _despawn = spawnObj.gameObject.GetComponent<Despawn>();
            if (_despawn == null)
            {
                _despawn = spawnObj.gameObject.AddComponent<Despawn>();
            }

            _despawn.Initialize(lifetime);
        }

        return spawnObj;
    }

    public void Despawn(Transform spawnObj)
    {
        Despawn(spawnObj, true);
    }

    /// <summary>
    /// With reParent false, the object stays deactivated under its current parent.
    /// </summary>
    public void Despawn(Transform spawnObj, bool reParent)
    {
        if (reParent)
        {
            spawnObj.parent = transform;
        }

        spawnObj.gameObject.SetActive(false);
    }
}
