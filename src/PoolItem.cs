/*
 * Marks a pooled object as parked or in use. Initialize ties it to its Pool, parents it there and
 * deactivates it. Reuse places it in the scene root and activates it. Recycle puts it back into
 * the pool's queue. Recycle needs Initialize to have run first, because it reads m_Pool.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour {

	protected bool m_IsInPool;
	public bool IsInPool { get { return m_IsInPool; } }

	private Pool m_Pool;
	public Pool Pool { get { return m_Pool; } }//访问对池的引用，用来回收自己

	public void Initialize(string name, Transform transformParent, Pool pool)
	{
		this.gameObject.name = name;
		this.gameObject.transform.SetParent(transformParent);
		this.m_Pool = pool;
		this.gameObject.SetActive(false);

		// 执行到这里说明PoolItem即将成为池子中的一个个体
		this.m_IsInPool = true;
	}

	public void Reuse(Vector3 position,Quaternion rotation)
	{
		this.gameObject.transform.position = position;
		this.gameObject.transform.rotation = rotation;
		this.gameObject.transform.SetParent(null);
		this.gameObject.SetActive(true);

		// 执行到这里说明PoolItem即将脱离池子管控
		this.m_IsInPool = false;
	}

	public void Recycle()
	{
		// Checking the queue keeps a double Recycle from queuing the same object twice. If it did,
		// a later take from the queue could hand the same object out twice.
		if (this.m_Pool.GameObjectQueue.Contains(this.gameObject))
		{
			//已经回收该物体了
			Debug.LogError("This poolItem has already been recycle !");
			return;
		}
		else
		{
			//说明物体脱离池子管控时没有被回收,将物体放回池子
			this.transform.SetParent(this.m_Pool.gameObject.transform);

			m_IsInPool = true;

			this.gameObject.SetActive(false);

			this.m_Pool.GameObjectQueue.Enqueue(this.gameObject);
		}
	}
}
