using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the idle copies of one prefab under its own object. PoolManager creates it and calls
/// Initialize; PoolItem.Recycle puts an item back into GameObjectQueue.
/// </summary>
public class Pool : MonoBehaviour
{
    private GameObject m_Prefab;

    private Queue<GameObject> m_GameObjectQueue = new Queue<GameObject>();
    public Queue<GameObject> GameObjectQueue { get { return m_GameObjectQueue; } }

    /// <summary>
    /// Preloads num copies of the prefab, each parked inactive in the queue.
    /// </summary>
    public void Initialize(GameObject prefab, int num)
    {
        m_Prefab = prefab;
        for (int i = 0; i < num; i++)
        {
            m_GameObjectQueue.Enqueue(CreateGameObject());
        }
    }

    /// <summary>
    /// Takes the oldest idle item, or makes one more when none is idle, and places it in the scene.
    /// </summary>
    public GameObject SpawnGameObjectPoolItem(Vector3 position, Quaternion rotation)
    {
        GameObject go;
        if (m_GameObjectQueue.Count > 0)
        {
            go = m_GameObjectQueue.Dequeue();
        }
        else
        {
            go = CreateGameObject();
        }
        go.GetComponent<PoolItem>().Reuse(position, rotation);
        return go;
    }

    /// <summary>
    /// Lets go of the items and the prefab before PoolManager destroys this pool.
    /// </summary>
    public void PoolOnDestroy()
    {
        m_GameObjectQueue.Clear();
        m_Prefab = null;
    }

    private GameObject CreateGameObject()
    {
        GameObject go = GameObject.Instantiate(m_Prefab);
        go.GetComponent<PoolItem>().Initialize(m_Prefab.name, transform, this);
        return go;
    }
}
