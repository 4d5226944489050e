/*
 * Attack behaviour for an AI fighter. Each frame it estimates its own forward speed and the
 * target's from their change in position, and picks a throttle value for the first
 * FlightSystemInterface argument from the distance band and the speed gap. It always steers toward
 * a point 10 units behind the target. Missiles take priority over the gun: while any missile slot
 * reports loaded, the gun stays off, and a missile is launched once the target is in missile range
 * and the band's interval has passed. OnEnter must run before OnUpdate, because it caches the
 * subsystems and seeds the last-frame positions that the speed estimates are measured against.
 */
using UnityEngine;


public class AIFighterAttackState : AIFighterFSMState
{


    public AIFighterAttackState(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override void OnEnter()
    {
        // Subsystem references are cached on every entry and cleared in OnExit, so they are only
        // valid between the two.
        m_AIFighterFlightSystem = m_AIFighterCenterControlSystem.AIFighterFlightSystem;
        m_AIFighterAimSystem = m_AIFighterCenterControlSystem.AIFighterAimSystem;
        m_AIFighterMachineGunSystem = m_AIFighterCenterControlSystem.AIFighterMachineGunSystem;
        m_AIFighterMissileSystem = m_AIFighterCenterControlSystem.AIFighterMissileSystem;


        m_OpenFire = false;
        // The interval starts at 0, but OnUpdate overwrites it every frame with 5 or 3 seconds.
        // Because the timer starts at the entry time, the first launch waits that many seconds
        // after entering.
        m_LaunchMissileInterval = 0.0f;
        m_LaunchMissileIntervalTimer = Time.time;
        m_MissileCurrentIndex = 0;
        // The slot count is read once on entry, and the launch scan below visits only indices 0 to
        // this count minus one.
        m_TotalMissileCount = m_AIFighterMissileSystem.missileInfoArray.Length;


        m_Velocity = Vector3.zero;
        // Seeding the last-frame positions with the current ones makes the first OnUpdate measure
        // motion from the entry point rather than from the world origin.
        m_LastFramePos = m_AIFighterFlightSystem.transform.position;


        // The aim system must hold a target on entry, since its transform is read here to seed the
        // target's last position.
        GameObject attackTarget = m_AIFighterAimSystem.singleTargetStateInfo.target;
        m_AttackTargetVelocity = Vector3.zero;
        m_AttackTargetLastFramePos = attackTarget.transform.position;
    }


    public override void OnUpdate()
    {
        Vector3 deltaPos = m_AIFighterFlightSystem.transform.position - m_LastFramePos;
        // Velocity is the position change divided by frame time; for example, a 2-unit move over a
        // 0.02 s frame gives 100 units per second.
        m_Velocity = deltaPos / Time.deltaTime;
        m_LastFramePos = m_AIFighterFlightSystem.transform.position;

        // Only the component along the fighter's own forward axis counts as its speed, so sideways
        // or vertical drift does not add to it.
        float selfSpeed = m_AIFighterFlightSystem.transform.InverseTransformDirection(m_Velocity).z;



        GameObject attackTarget = m_AIFighterAimSystem.singleTargetStateInfo.target;
        Vector3 deltaPos2 = attackTarget.transform.position - m_AttackTargetLastFramePos;
        // The target's velocity is estimated the same way, and its speed is likewise the component
        // along the target's own forward axis.
        m_AttackTargetVelocity = deltaPos2 / Time.deltaTime;
        m_AttackTargetLastFramePos = attackTarget.transform.position;

        float targetSpeed = attackTarget.transform.InverseTransformDirection(m_AttackTargetVelocity).z;



        Vector3 pathInterfacePosition = Vector3.zero;
        float viewDistance = m_AIFighterAimSystem.attackViewDistance;
        float bestDistance = m_AIFighterAimSystem.attackBestDistance;
        float avoidDistance = m_AIFighterAimSystem.avoidCollideWithTargetDistance;

        float targetDistance = Vector3.Distance(attackTarget.transform.position, m_AIFighterFlightSystem.transform.position);

        // The steering point sits 10 units behind the target in the target's local space, which
        // lines the fighter up on its tail. It is recomputed every frame and passed to every
        // flight call below.
        pathInterfacePosition = attackTarget.transform.TransformPoint(Vector3.back * 10.0f);

        // The same fourth argument, 0.3, goes to every flight call in this state.
        float chooseLocalPathRandomValue = 0.3f;
        // out of attack view distance
        if (targetDistance > viewDistance)
        {
            // set launch missile interval
            m_LaunchMissileInterval = 5.0f;


            // Beyond view distance the fighter closes at full throttle 1, and missile launches are
            // spaced 5 seconds apart instead of 3.
            m_AIFighterFlightSystem.FlightSystemInterface(1.0f, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
        }
        // in attack view distance
        else if (avoidDistance <= targetDistance && targetDistance <= viewDistance)
        {
            // set launch missile interval
            m_LaunchMissileInterval = 3.0f;

            // current distance speed == target distance speed
            // ==> throttle changes proportional to the distance error   
            if (targetDistance < bestDistance)
            {
                // The blended branches normalize two values, each clamped to [-1, 1]: the distance
                // error divided by bestDistance, and the speed gap divided by the fighter's own
                // speed. The two are then averaged. Example: best 200, distance 150, target speed
                // 120, own speed 100 gives -0.25 and 0.2, which average to -0.025.
                if (targetSpeed > selfSpeed)
                {
                    float distanceNormalizedValue = Mathf.Clamp((targetDistance - bestDistance) / bestDistance, -1.0f, 1.0f);
                    // With own speed at 0 and the target moving forward, this ratio is infinite,
                    // and the clamp turns it into 1.
                    float speedNormalizedValue = Mathf.Clamp((targetSpeed - selfSpeed) / selfSpeed, -1.0f, 1.0f);
                    float normalizedValue = Mathf.Clamp(distanceNormalizedValue * 0.5f + speedNormalizedValue * 0.5f, -1.0f, 1.0f);
                    m_AIFighterFlightSystem.FlightSystemInterface(normalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
                else if (targetSpeed == selfSpeed)
                {
                    float distanceNormalizedValue = Mathf.Clamp((targetDistance - bestDistance) / bestDistance, -1.0f, 1.0f);
                    m_AIFighterFlightSystem.FlightSystemInterface(distanceNormalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
                else
                {
                    // Closer than bestDistance while the target is slower or equal in measured
                    // speed, the throttle value is 0 rather than negative.
                    m_AIFighterFlightSystem.FlightSystemInterface(0.0f, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }



            }
            else if (targetDistance == bestDistance)
            {
                // The branches for exactly equal float distance ignore distance and use only the
                // speed gap. It is positive when the target is faster and negative when it is
                // slower.
                if (targetSpeed > selfSpeed)
                {
                    float speedNormalizedValue = Mathf.Clamp((targetSpeed - selfSpeed) / selfSpeed, -1.0f, 1.0f);
                    m_AIFighterFlightSystem.FlightSystemInterface(speedNormalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
                else if (targetSpeed == selfSpeed)
                {
                    m_AIFighterFlightSystem.FlightSystemInterface(0.0f, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
                else
                {
                    float speedNormalizedValue = Mathf.Clamp((targetSpeed - selfSpeed) / selfSpeed, -1.0f, 1.0f);
                    m_AIFighterFlightSystem.FlightSystemInterface(speedNormalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
            }
            else // > bestDistance
            {
                if (targetSpeed > selfSpeed)
                {
                    // Past bestDistance the distance term is positive; for example, distance 300
                    // with best 200 gives 0.5 before averaging with the speed term.
                    float distanceNormalizedValue = Mathf.Clamp((targetDistance - bestDistance) / bestDistance, -1.0f, 1.0f);
                    float speedNormalizedValue = Mathf.Clamp((targetSpeed - selfSpeed) / selfSpeed, -1.0f, 1.0f);
                    float normalizedValue = Mathf.Clamp(distanceNormalizedValue * 0.5f + speedNormalizedValue * 0.5f, -1.0f, 1.0f);
                    m_AIFighterFlightSystem.FlightSystemInterface(normalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
                else if (targetSpeed == selfSpeed)
                {
                    float distanceNormalizedValue = Mathf.Clamp((targetDistance - bestDistance) / bestDistance, -1.0f, 1.0f);
                    m_AIFighterFlightSystem.FlightSystemInterface(distanceNormalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
                else
                {
                    // Past bestDistance with a slower target, only the speed gap is used, so the
                    // value is negative; for example, target 80 and own speed 100 give -0.2.
                    float speedNormalizedValue = Mathf.Clamp((targetSpeed - selfSpeed) / selfSpeed, -1.0f, 1.0f);
                    m_AIFighterFlightSystem.FlightSystemInterface(speedNormalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
                }
            }
        }
        // too close to target, avoid collide with target
        else
        {
            // set launch missile interval
            m_LaunchMissileInterval = 3.0f;

            // Inside avoidDistance, a fighter faster than its target gets the full -1. Otherwise
            // it gets the distance term, which is negative whenever avoidDistance does not exceed
            // bestDistance.
            if (targetSpeed < selfSpeed)
            {
                // slow down
                m_AIFighterFlightSystem.FlightSystemInterface(-1.0f, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
            }
            else
            {
                float distanceNormalizedValue = Mathf.Clamp((targetDistance - bestDistance) / bestDistance, -1.0f, 1.0f);
                m_AIFighterFlightSystem.FlightSystemInterface(distanceNormalizedValue, 1.0f, 1.0f, chooseLocalPathRandomValue, pathInterfacePosition);
            }
        }



        // launch missile
        bool noMissileHasBeenLoaded = true;
        // The first loaded slot in index order is chosen; m_MissileCurrentIndex keeps its previous
        // value when none is loaded.
        for (int i = 0; i < m_TotalMissileCount; i++)
        {
            if (m_AIFighterMissileSystem.IfMissileHasBeenLoaded(i) == true)
            {
                noMissileHasBeenLoaded = false;
                m_MissileCurrentIndex = i;
                break;
            }
        }
        // no missile
        if (noMissileHasBeenLoaded == true)
        {
            // open fire
            if (m_AIFighterAimSystem.singleTargetStateInfo.isTargetInFireGunRange == true)
            {
                // The gun fires only when no missile slot is loaded and the target is in gun
                // range.
                m_OpenFire = true;
            }
            // not open fire
            else
            {
                m_OpenFire = false;
            }
        }
        // has missile
        else
        {
            // launch missile
            if ((Time.time - m_LaunchMissileIntervalTimer) > m_LaunchMissileInterval && m_AIFighterAimSystem.singleTargetStateInfo.isTargetInMissileAttackRange == true)
            {
                // A launch needs both more than the interval to have passed and the target to be
                // in missile range. The timer restarts only on a launch, so a target that
                // re-enters range after the interval draws a missile at once. While any missile is
                // loaded, the gun stays off even if the target is in gun range.
                m_AIFighterMissileSystem.LaunchMissile(m_MissileCurrentIndex, attackTarget);
                m_LaunchMissileIntervalTimer = Time.time;
            }

            // not open fire
            m_OpenFire = false;
        }


        // fire
        m_AIFighterMachineGunSystem.FireGun(m_OpenFire);
    }


    public override void OnExit()
    {
        // stop fire
        m_AIFighterMachineGunSystem.FireGun(false);

        // The gun is stopped before the references are cleared, while the reference is still set.
        // Everything then returns to defaults so the next OnEnter starts fresh.
        m_AIFighterFlightSystem = null;
        m_AIFighterAimSystem = null;
        m_AIFighterMachineGunSystem = null;
        m_AIFighterMissileSystem = null;

        m_OpenFire = false;
        m_LaunchMissileInterval = 0.0f;
        m_LaunchMissileIntervalTimer = 0.0f;
        m_MissileCurrentIndex = 0;
        m_TotalMissileCount = 0;

        m_Velocity = Vector3.zero;
        m_LastFramePos = Vector3.zero;
        m_AttackTargetVelocity = Vector3.zero;
        m_AttackTargetLastFramePos = Vector3.zero;
    }


    // system
    private AIFighterFlightSystem m_AIFighterFlightSystem;


    private AIFighterAimSystem m_AIFighterAimSystem;


    private AIFighterMachineGunSystem m_AIFighterMachineGunSystem;


    private AIFighterMissileSystem m_AIFighterMissileSystem;


    // fire
    private bool m_OpenFire;
    // launch missile
    private float m_LaunchMissileInterval;
    /// <summary>
    /// Holds the Time.time of entry or of the last launch, compared against
    /// m_LaunchMissileInterval.
    /// </summary>
    private float m_LaunchMissileIntervalTimer;
    // missile index
    private int m_MissileCurrentIndex;
    // missile max number
    private int m_TotalMissileCount;


    /// <summary>
    /// These are per-frame estimates rebuilt by OnUpdate; only their forward components feed the
    /// throttle decisions.
    /// </summary>
    private Vector3 m_Velocity;
    private Vector3 m_LastFramePos;
    private Vector3 m_AttackTargetVelocity;
    private Vector3 m_AttackTargetLastFramePos;
}
