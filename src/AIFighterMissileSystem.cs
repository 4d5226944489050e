/*
 * Keeps a missile hanging on each mount point, launches it on request and refills the empty mount
 * after missileReloadTime while stock remains. ResetSettings recycles any missile still attached,
 * then loads up to the smaller of mount count and missileNum, or every mount in infinite mode.
 * LaunchMissile hands the fighter's velocity, tracked in FixedUpdate, and the target to the
 * Missile and decides whether the mount may reload. Update counts the timers down and calls
 * LoadMissile when one runs out.
 */
using System;
using UnityEngine;

public class AIFighterMissileSystem : MonoBehaviour
{
    //挂载相关参数
    [Serializable]
    public class MissileInfo
    {
        public Transform mountPoint; //挂载点
        public GameObject MissileGameObject { get; set; } //挂载的实例对象
        public float ReloadTimer { get; set; } //剩余重装时间
        /// <summary>
        /// Set true only by LaunchMissile and false by UnLoadMissile; a mount with it false stays
        /// empty until LoadMissile is called directly or a reset runs.
        /// </summary>
        public bool CanReload { get; set; }
    }

    //导弹信息统计
    public MissileInfo[] missileInfoArray; //导弹对象集
    public PoolItem misslePrefab; //导弹Prefab

    //导弹总数量
    public int missileNum = 100;

    //是否无限导弹(飞机被摧毁之前导弹始终存在)
    public bool missileInfinite;

    //导弹当前剩余数量
    private int m_MissileCurrentNum;

    //导弹重装时间
    public float missileReloadTime = 6;

    private Pool m_MissilePool;
    private Vector3 m_FighterCurrentVelocity;
    private Vector3 m_FighterPreviousFramePos;

    private bool m_HasBeenInit;

    //计算战机当前速度
    private void CalculateFighterCurrentVelocity()
    {
        m_FighterCurrentVelocity = (transform.position - m_FighterPreviousFramePos) / Time.deltaTime;
        m_FighterPreviousFramePos = transform.position;
    }

    private void OnEnable()
    {
        if (!m_HasBeenInit)
        {
            return;
        }

        ResetSettings();
    }

    private void Start()
    {
        ResetSettings();

        m_HasBeenInit = true;
    }

    //重置武器系统的各种参数
    private void ResetSettings()
    {
        for (var i = 0; i < missileInfoArray.Length; i++)
        {
            //这套设置导弹的方式经常会导致重复生成有残留导弹,先进行清除.
            UnLoadMissile(i);
        }

        //后面基于剩余导弹数目装备一定数量的导弹
        if (missileNum < 0)
        {
            missileNum = 0;
        }

        m_MissileCurrentNum = missileNum;
        //最终需要生成的导弹数,取决于无限导弹flag,现有导弹数目
        var maxMissileNum = missileInfoArray.Length;
        // Example: 4 mounts and missileNum 2 load mounts 0 and 1 only, while infinite mode fills
        // all 4 even with missileNum 0.
        if (m_MissileCurrentNum < missileInfoArray.Length && !missileInfinite)
        {
            maxMissileNum = m_MissileCurrentNum;
        }

        if (m_MissilePool == null)
        {
            // The pool must exist before the load loop below, since LoadMissile spawns from it;
            // the unload loop above only recycles.
            m_MissilePool = PoolManager.GetInstance().GetPool_AutoCreate(misslePrefab);
        }

        //挂载导弹
        for (var i = 0; i < maxMissileNum; i++)
        {
            LoadMissile(i);
        }

        //初始化机体速度相关的变量
        m_FighterPreviousFramePos = transform.position;
        m_FighterCurrentVelocity = Vector3.zero;
    }

    private void FixedUpdate()
    {
        CalculateFighterCurrentVelocity();
    }

    private void Update()
    {
        //判断各个导弹状态
        /* 
		 * 1.如果导弹对象为空且允许重装:
		 * 		A.看对应挂载点重装时间计数器是否归零
		 * 		B.如重装时间>0,更新至下一帧
		 * 		C.如重装时间已归零,装载上一枚新导弹
		 * 2.如果导弹对象不为空,无事发生
		*/
        for (var i = 0; i < missileInfoArray.Length; i++)
        {
            var info = missileInfoArray[i];

            if (info.MissileGameObject == null && info.CanReload)
            {
                // The timer is checked before it is decremented, so the new missile appears on the
                // frame after the timer reaches zero or below.
                if (info.ReloadTimer > 0)
                {
                    info.ReloadTimer -= Time.deltaTime;
                }
                else
                {
                    LoadMissile(i);
                }
            }
        }
    }

    //某挂载点是否已经挂载导弹
    public bool IfMissileHasBeenLoaded(int missileIndex)
    {
        if (missileInfoArray[missileIndex].MissileGameObject != null)
        {
            return true;
        }

        return false;
    }

    //装载导弹
    public void LoadMissile(int missileIndex)
    {
        //获取当前指定挂载点
        var mountPoint = missileInfoArray[missileIndex].mountPoint;
        //在挂载点生成导弹实例(转角与父物体一致)
        missileInfoArray[missileIndex].MissileGameObject =
            m_MissilePool.SpawnGameObjectPoolItem(mountPoint.position, mountPoint.rotation);

        //获取对象脚本
        Missile missile = missileInfoArray[missileIndex].MissileGameObject.GetComponent<Missile>();
        // The Missile receives this fighter and its mount point; loading neither checks nor
        // reduces the stock, which falls only in LaunchMissile.
        missile.Load(gameObject, mountPoint);
        //重置该挂载点导弹重装时间
        missileInfoArray[missileIndex].ReloadTimer = 0;
    }

    //卸载导弹
    public void UnLoadMissile(int missileIndex)
    {
        if (missileInfoArray[missileIndex].MissileGameObject == null)
        {
            return;
        }

        //获取对象脚本
        Missile missile = missileInfoArray[missileIndex].MissileGameObject.GetComponent<Missile>();

        missile.ResetCollisionDetectLayer();
        // Setting CanReload to false below keeps Update from refilling this mount after the
        // missile is recycled.
        missile.Recycle();

        missileInfoArray[missileIndex].MissileGameObject = null;
        missileInfoArray[missileIndex].ReloadTimer = 0;
        missileInfoArray[missileIndex].CanReload = false;
    }

    //发射挂载的导弹,并且允许重装
    public void LaunchMissile(int missileIndex, GameObject target)
    {
        GameObject missile = missileInfoArray[missileIndex].MissileGameObject;
        if (missile == null)
        {
            return;
        }

        // The reload test below uses the count before the decrement: with 4 mounts and 6 missiles
        // the first two launches see 2 and 1 and allow a reload, the third sees 0, so 6 missiles
        // fly in total.
        missile.GetComponent<Missile>().Launch(m_FighterCurrentVelocity, target);
        //导弹对象丢失
        missileInfoArray[missileIndex].MissileGameObject = null;
        //重置重装时间
        missileInfoArray[missileIndex].ReloadTimer = missileReloadTime;
        //发射后导弹剩余数量是否可以容纳一个重装好的导弹
        missileInfoArray[missileIndex].CanReload =
            m_MissileCurrentNum - missileInfoArray.Length > 0 || missileInfinite;
        //发射后合法导弹数量-1
        m_MissileCurrentNum--;
    }
}
