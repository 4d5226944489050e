/*
 * Each frame sets flags for an AI fighter: a missile aimed at this object nearby, any
 * hostile-tagged object nearby, obstacles across five forward rays, and ground straight below. The
 * collision callback records an escape point that stays in force for avoidContinueHitMaxTime
 * seconds. GetAvoidHitPos turns these flags into one point to steer to, preferring a recent
 * collision, then the ground, then the forward rays. Start resets once and OnEnable resets only on
 * later enables.
 */
using UnityEngine;

public class AIFighterSensorSystem : MonoBehaviour
{
    public Transform detectStartPoint;

    //发生碰撞后要躲避的位置
    public Vector3 IsHit_AvoidPos { get; set; }

    private float m_AvoidContinueHitTimer;

    /// <summary>
    /// Rebuilt in DetectUnit each frame and read again by GetAvoidHitUnitPos, which therefore uses
    /// the directions from the latest scan.
    /// </summary>
    private Vector3[] m_AvoidHitUnit_CheckDirections = new Vector3[5];

    public float CheckUnitDistance = 50f; //检测障碍物的距离
    public float checkGroundDistance = 100f; //检测地面的距离

    public LayerMask avoidHitUnitLayer = -1; //要避开的对象所在的layer
    public LayerMask avoidHitGroundLayer = -1; //要避开的地面所在的layer

    //发生碰撞后持续躲避的时间,防止因为躲避的方向与碰撞方向相同而导致再次碰撞
    public float avoidContinueHitMaxTime = .5f;

    public string missileTag = "Missile";

    //探测半径
    public float detectUnitRange = 250;

    public string[] hostileTags;

    private bool m_HasBeenInit;

    //根据飞机朝前的方向射线来判断是否避开该物体
    public bool WillHitUnit { get; set; }

    //即将撞上地面
    public bool WillHitGround { get; set; }

    //已经发生了碰撞
    public bool IsHitSomething { get; set; }

    //将会被导弹攻击
    public bool WillBeAttackByMissile { get; set; }

    //将受到攻击
    public bool WillBeAttack { get; set; }

    // 重置感知系统的参数
    void ResetSettings()
    {
        WillHitUnit = false;
        WillHitGround = false;
        IsHitSomething = false;
        m_AvoidContinueHitTimer = 0;
        IsHit_AvoidPos = Vector3.zero;
        WillBeAttack = false;
        WillBeAttackByMissile = false;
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

    private void Update()
    {
        //判断即将受到导弹攻击
        DetectMissile();

        //检测敌人单位
        DetectHostile();

        //自动检测是否会撞上一切单位
        DetectUnit();

        //自动检测是否会撞上地板
        DetectGround();

        //是否发生了碰撞
        if (IsHitSomething && Time.time - m_AvoidContinueHitTimer > avoidContinueHitMaxTime)
        {
            // Each collision restarts m_AvoidContinueHitTimer, so the flag clears 0.5 s by default
            // after the last one.
            IsHitSomething = false;
        }
    }

    //检测可能与己方阵营有冲突的单位
    void DetectHostile()
    {
        //遍历判断
        for (var i = 0; i < hostileTags.Length; i++)
        {
            // Every tag is searched across the scene each frame, and the first unit that passes
            // both tests sets WillBeAttack and ends the scan.
            var hostileUnits = GameObject.FindGameObjectsWithTag(hostileTags[i]);
            foreach (var unit in hostileUnits)
            {
                //判断两个物体直接的距离以及所处位置的角度
                var detectDistance = Vector3.Distance(detectStartPoint.transform.position, unit.transform.position);
                //判断该物体是否处于自身后方180度内
                var detectAngle = Vector3.Angle(detectStartPoint.transform.position - unit.transform.position,
                    detectStartPoint.transform.forward);

                // The angle is taken between the vector from the unit to this point and the
                // forward axis: a unit straight behind gives 0°, one straight ahead 180°, one
                // beside 90°, which still counts.
                if (detectDistance <= detectUnitRange && detectAngle <= 90)
                {
                    WillBeAttack = true;
                    return;
                }
            }
        }

        WillBeAttack = false;
    }

    //检测导弹是否到来并且是正在锁定情况
    void DetectMissile()
    {
        //获取所有已发射的导弹单位,判断是否会受到伤害
        var allMissiles = GameObject.FindGameObjectsWithTag(missileTag);

        //遍历判断
        foreach (var missile in allMissiles)
        {
            // Only a missile whose AttackTarget is this very object counts; one aimed elsewhere is
            // ignored however close.
            var missileScript = missile.GetComponent<Missile>();
            //判断两个物体直接的距离以及所处位置的角度
            var detectDistance = Vector3.Distance(detectStartPoint.transform.position, missile.transform.position);
            //判断该物体是否处于自身后方180度内
            var detectAngle = Vector3.Angle(detectStartPoint.transform.position - missile.transform.position,
                detectStartPoint.transform.forward);

            //二者距离小于最大探测半径值 && 物体处于自身后方180度内 && 必须为导弹锁定
            if (detectDistance <= detectUnitRange && detectAngle <= 90 && missileScript.AttackTarget == gameObject)
            {
                WillBeAttackByMissile = true;
                return;
            }
        }

        WillBeAttackByMissile = false;
    }

    //射线判断是否要避开单位
    void DetectUnit()
    {
        //除了正前方,另外检测上下左右偏前的多个射线方向
        m_AvoidHitUnit_CheckDirections[0] = (detectStartPoint.forward + detectStartPoint.up).normalized;
        // The four side rays are forward plus or minus up or right, normalized, so each points 45°
        // off the nose.
        m_AvoidHitUnit_CheckDirections[1] = (detectStartPoint.forward - detectStartPoint.up).normalized;
        m_AvoidHitUnit_CheckDirections[2] = (detectStartPoint.forward).normalized;
        m_AvoidHitUnit_CheckDirections[3] = (detectStartPoint.forward + detectStartPoint.right).normalized;
        m_AvoidHitUnit_CheckDirections[4] = (detectStartPoint.forward - detectStartPoint.right).normalized;

        //射线探测结构体
        RaycastHit raycastHit;
        //发现了障碍物
        bool find = false;

        //遍历所有的射线方向
        for (var i = 0; i < m_AvoidHitUnit_CheckDirections.Length; i++)
        {
            var checkDirection = m_AvoidHitUnit_CheckDirections[i];
            //当前方向上探测到了障碍物,剔除自身以及不属于需要躲避的对象
            if (Physics.Raycast(detectStartPoint.position, checkDirection, out raycastHit, CheckUnitDistance)
                && raycastHit.transform.gameObject != gameObject
                && avoidHitUnitLayer.Contains(raycastHit.transform.gameObject.layer))
            {
                // A ray stops at its first collider and counts only if that collider is not this
                // object and its layer is in avoidHitUnitLayer.
                find = true;
                //调试可视化
                Debug.DrawLine(detectStartPoint.position, raycastHit.point, Color.red);
            }
            else
            {
                //调试可视化
                Debug.DrawLine(detectStartPoint.position, detectStartPoint.position + checkDirection * CheckUnitDistance,
                    Color.white);
            }
        }

        WillHitUnit = find;
    }

    void DetectGround()
    {
        //判断飞机高度,防止飞得过低时候因为转弯而撞上山地
        //射线探测结构体
        RaycastHit raycastHit;

        //剔除自身以及不属于需要躲避的对象
        if (Physics.Raycast(detectStartPoint.position, Vector3.down, out raycastHit, checkGroundDistance)
            && raycastHit.transform.gameObject != gameObject
            && avoidHitGroundLayer.Contains(raycastHit.transform.gameObject.layer))
        {
            // The ray uses world down, not the fighter's own down, so it measures height whatever
            // the attitude.
            WillHitGround = true;
            //调试可视化
            Debug.DrawLine(detectStartPoint.position, raycastHit.point, Color.red);
        }
        else
        {
            WillHitGround = false;
            //调试可视化
            Debug.DrawLine(detectStartPoint.position, detectStartPoint.position + Vector3.down * checkGroundDistance,
                Color.white);
        }
    }

    //轮流检测方向的射线并躲避单位
    Vector3 GetAvoidHitUnitPos()
    {
        // Backward is kept when nothing is ahead or when all five rays hit something.
        var avoidDirection = -detectStartPoint.forward;
        //将要碰撞
        if (WillHitUnit)
        {
            RaycastHit hit;
            //轮流转向寻找不碰撞的方向
            for (var i = 0; i < m_AvoidHitUnit_CheckDirections.Length; i++)
            {
                var checkDirection = m_AvoidHitUnit_CheckDirections[i];
                //当前这个方向不会被击中
                if (!Physics.Raycast(detectStartPoint.position, checkDirection, out hit, CheckUnitDistance))
                {
                    // This test accepts a hit on any layer; the first clear direction wins, in the
                    // order up-forward, down-forward, forward, right-forward, left-forward.
                    avoidDirection = checkDirection;
                    break;
                }
            }
        }

        if (avoidDirection != Vector3.zero)
        {
            Debug.DrawLine(detectStartPoint.position, detectStartPoint.position + avoidDirection, Color.blue);
        }

        // The point lies one unit from the detect point, marking a direction rather than a far
        // target.
        return detectStartPoint.position + avoidDirection;
    }

    Vector3 GetAvoidHitGroundPos()
    {
        //飞机距离地面过近
        var avoidDirection = -detectStartPoint.forward;
        // When the nose points down, backward along the nose axis points up and away from the
        // ground.
        return detectStartPoint.position + avoidDirection * 100;
    }

    //对外接口:获取躲避位置
    public Vector3 GetAvoidHitPos()
    {
        if (IsHitSomething)
        {
            return IsHit_AvoidPos;
        }
        //即将撞地面
        else if (WillHitGround)
        {
            return GetAvoidHitGroundPos();
        }

        return GetAvoidHitUnitPos();
    }

    //发生碰撞那一刻选定碰撞点的反方向作为躲避位置
    private void OnCollisionEnter(Collision collisionInfo)
    {
        //不对自身的碰撞体做反应
        if (collisionInfo.gameObject.transform.root.gameObject == gameObject)
        {
            // Skips colliders whose root is this object, such as the fighter's own parts.
            return;
        }

        if (!avoidHitUnitLayer.Contains(collisionInfo.gameObject.layer))
        {
            return;
        }

        // Example: a first contact 1 unit straight below puts the escape point 100 units straight
        // above the fighter.
        var contactPoint = collisionInfo.contacts[0].point;
        IsHit_AvoidPos = transform.position + (transform.position - contactPoint).normalized * 100;

        m_AvoidContinueHitTimer = Time.time;
        IsHitSomething = true;
    }
}
