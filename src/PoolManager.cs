/*
 * Builds and tracks one Pool per PoolItem prefab. Awake sets the static instance and creates a
 * "<name> Pool" child object for each entry in poolItemInfoList. Each pool is registered in a
 * dictionary keyed by the prefab's PoolItem. Pools can also be created later on first request,
 * using autoPreloadNum as the preload count. When pools are destroyed, objects still out in the
 * scene are recycled first, and then the pool components and objects are removed.
 */
using System.Collections.Generic;
using UnityEngine;
public class PoolManager : MonoBehaviour {

	public List<PoolItemInfo> poolItemInfoList = new List<PoolItemInfo>();

	/// <summary>
	/// Preload count used for pools created by GetPool_AutoCreate rather than listed in the
	/// inspector.
	/// </summary>
	public int autoPreloadNum = 10;

	[System.Serializable]
	public class PoolItemInfo
	{
		public PoolItem poolItem;
		public int initNum;
	}

	private static PoolManager ms_Instance;

	/// <summary>
	/// Keyed by the prefab's PoolItem component, so callers must pass that same prefab reference,
	/// not a spawned copy.
	/// </summary>
	private Dictionary<PoolItem, Pool> m_PoolsDictionary = new Dictionary<PoolItem, Pool>();

	public static PoolManager GetInstance()
	{
		return ms_Instance;
	}

	void Awake()
	{
		ms_Instance = this;
		InitializePoolManager();
	}

	private void InitializePoolManager()
	{
		for (int i = 0; i < poolItemInfoList.Count; i++)
		{
			PoolItemInfo info = poolItemInfoList[i];

			PoolItem poolItem = info.poolItem;
			GameObject poolItemGameObject = poolItem.gameObject;
			int num = info.initNum;
			string PoolName = string.Format("{0} Pool", poolItemGameObject.name);

			//检测是否已有此PoolItem的池子
			if (HasPool(poolItem))
			{
				Debug.LogErrorFormat("PoolManager has already created the Pool which name is : {0}",PoolName);
				continue;
			}

			//创建池子
			GameObject pool = new GameObject(PoolName, typeof(Pool));

			//将池子父物体设置为该脚本
			pool.transform.SetParent(this.transform);

			//初始化池子
			Pool poolComponent = pool.GetComponent<Pool>();
			poolComponent.Initialize(poolItemGameObject, num);

			//注册该池子
			RegistPoolToPoolsDictionary(poolItem,poolComponent);
		}
	}

	/// <summary>
	/// 如果没有PoolItem对应的池子则立刻创建，用来对付再游戏中动态追加的奖励道具
	/// </summary>
	/// <param name="poolItem"></param>
	/// <returns></returns>
	public Pool GetPool_AutoCreate(PoolItem poolItem)
	{
		Pool pool ;
		// The list entry is added too, so poolItemInfoList stays a record of every pool this
		// manager has made.
		if(!m_PoolsDictionary.TryGetValue(poolItem,out pool))
		{
			//补充新创建的poolitem到poolItemInfoList
			PoolItemInfo info = new PoolItemInfo();
			info.poolItem = poolItem;
			info.initNum = autoPreloadNum;

			poolItemInfoList.Add(info);

			GameObject poolItemGameObject = poolItem.gameObject;
			int num = autoPreloadNum;
			string PoolName = string.Format("{0} Pool", poolItemGameObject.name);

			//创建池子
			GameObject poolObject = new GameObject(PoolName, typeof(Pool));

			//将池子父物体设置为该脚本
			poolObject.transform.SetParent(this.transform);

			//初始化池子
			pool = poolObject.GetComponent<Pool>();
			pool.Initialize(poolItemGameObject, num);

			//注册该池子
			RegistPoolToPoolsDictionary(poolItem,pool);
		}

		return pool;
	}

	/// <summary>
	/// 按需获取池子，如果没获取到则会报错
	/// </summary>
	/// <param name="poolItem"></param>
	/// <returns></returns>
	public Pool GetPool(PoolItem poolItem)
	{
		Pool pool;
		// When no pool is found, this logs and returns null, which is the default of the out
		// value. DestroyPool relies on that null.
		if (!m_PoolsDictionary.TryGetValue(poolItem,out pool))
		{
			Debug.LogError(string.Format("GetPool():There is no named {0} Pool in m_PoolsDictionary",poolItem.gameObject.name));
		}
		return pool;
	}

	private void RegistPoolToPoolsDictionary(PoolItem poolItem,Pool gameObjectPool)
	{
		m_PoolsDictionary.Add(poolItem, gameObjectPool);
	}

	private void UnRegistPoolFromPoolsDictionary(PoolItem poolItem)
	{
		if (m_PoolsDictionary.ContainsKey(poolItem))
		{
			m_PoolsDictionary.Remove(poolItem);
		}
		else
		{
			Debug.LogError(string.Format("UnRegist():There is no named {0} Pool in m_PoolsDictionary",poolItem.gameObject.name));
		}
	}

	/// <summary>
	/// 外界可用此方法判断是否已经有了此PoolItem的池子
	/// </summary>
	/// <param name="poolItem"></param>
	/// <returns></returns>
	public bool HasPool(PoolItem poolItem)
	{
		return m_PoolsDictionary.ContainsKey(poolItem);
	}

	/// <summary>
	/// 销毁一个Pool
	/// </summary>
	/// <param name="poolItem"></param>
	public void DestroyPool(PoolItem poolItem)
	{
		Pool pool = GetPool(poolItem);
		if (pool == null)
		{
			Debug.LogErrorFormat("The Pool has already been destroy which name is : {0} Pool",poolItem.gameObject.name);
			return;
		}

		//先释放池子子物体的引用
		PoolItem[] poolItemArray = GameObject.FindObjectsOfType<PoolItem>();
		for (int i = 0; i < poolItemArray.Length; i++)
		{
			if (poolItemArray[i].Pool == pool)
			{
				if (poolItemArray[i].IsInPool == false)
				{
					poolItemArray[i].Recycle();
				}
			}
		}

		GameObject poolObj = pool.gameObject;
		pool.PoolOnDestroy();

		// The pool is removed from the dictionary here, so a later GetPool_AutoCreate for the same
		// prefab builds a new pool.
		UnRegistPoolFromPoolsDictionary(poolItem);

		//最后销毁池子
		GameObject.Destroy(pool);
		GameObject.Destroy(poolObj);
	}

	/// <summary>
	/// 销毁所有的池子
	/// </summary>
	public void DestroyAllPools()
	{
		PoolItem[] poolItemArray = GameObject.FindObjectsOfType<PoolItem>();
		for (int i = 0; i < poolItemArray.Length; i++)
		{
			if (poolItemArray[i].IsInPool == false)
			{
				poolItemArray[i].Recycle();
			}
		}

		// The dictionary is cleared only after the loop, because removing entries while
		// enumerating it would throw.
		foreach (KeyValuePair<PoolItem,Pool> kvp in this.m_PoolsDictionary)
		{
			Pool pool = kvp.Value;
			if (pool != null)
			{
				GameObject poolObj = pool.gameObject;
				pool.PoolOnDestroy();
				GameObject.Destroy(pool);
				GameObject.Destroy(poolObj);
			}
		}

		m_PoolsDictionary.Clear();
	}

}
