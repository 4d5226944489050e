/*
 * Patrol behaviour with three modes picked by patrolMode: follow the route tracker's object, stay
 * inside a rectangular battle area, or stay within a radius of the spawner. In the area and
 * spawner modes the fighter keeps its current goal while inside the bounds. On leaving them it
 * picks one new random goal on the boundary, which stays fixed until it is back inside. Without
 * area settings or a spawner, it falls back to FlightSystemInterface(true). patrolMode is re-read
 * every frame, and the route tracker is switched on only when entering in route mode.
 */
using UnityEngine;


public class AIFighterPatrolState : AIFighterFSMState
{


    public AIFighterPatrolState(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override void OnEnter()
    {
        m_AIFighterFlightSystem = m_AIFighterCenterControlSystem.AIFighterFlightSystem;
        m_RouteProgressTracker = m_AIFighterCenterControlSystem.RouteProgressTracker;
        m_AIFighterSpawner = m_AIFighterCenterControlSystem.AIFighterSpawner;
        // This radius is measured in the horizontal plane and is used both to test range and to
        // place random goals on the circle.
        m_MaxDistanceFromSpawner = m_AIFighterCenterControlSystem.patrolAroundSpawner_MaxDistance;
        m_EnvironmentAreaSettings = m_AIFighterCenterControlSystem.environmentAreaSettings;





        // route
        if (m_AIFighterCenterControlSystem.patrolMode == AIPatrolMode.OnRoute)
        {
            // In route mode the tracker is reset and switched on at each entry; the other modes
            // switch it off.
            m_RouteProgressTracker.ResetVariables();
            m_RouteProgressTracker.IsActive = true;
        }
        // env area
        else if (m_AIFighterCenterControlSystem.patrolMode == AIPatrolMode.InValidBattleArea)
        {
            m_RouteProgressTracker.IsActive = false;
            // The lock is released so the first frame outside the bounds may pick a new goal, and
            // a first goal is drawn right away.
            m_RandomPosition_Lock = false;
            if (m_EnvironmentAreaSettings != null)
            {
                m_TargetPosition = RandomPosition_OnValidBattleAreaEdge();
            }
        }
        // spawner
        else
        {
            m_RouteProgressTracker.IsActive = false;
            m_RandomPosition_Lock = false;
            if (m_AIFighterSpawner != null)
            {
                m_TargetPosition = RandomPosition_AroundSpawner();
            }
        }
    }


    public override void OnUpdate()
    {
        // route
        if (m_AIFighterCenterControlSystem.patrolMode == AIPatrolMode.OnRoute)
        {
            // Route mode steers straight at the tracker's follow object; the first argument is 0
            // in every patrol mode.
            GameObject followObj = m_RouteProgressTracker.FollowTarget;


            m_AIFighterFlightSystem.FlightSystemInterface(0.0f, 1.0f, 1.0f, 0.3f, followObj.transform.position);
        }
        // env area
        else if (m_AIFighterCenterControlSystem.patrolMode == AIPatrolMode.InValidBattleArea)
        {
            if (m_EnvironmentAreaSettings != null)
            {
                // Inside the area, the lock is released and the current goal is kept. Outside, a
                // new edge goal is drawn only on the first frame out, so the goal does not jump
                // every frame while the fighter flies back.
                if (IsInValidBattleArea() == true)
                {
                    m_RandomPosition_Lock = false;
                }
                else if (m_RandomPosition_Lock == false)
                {
                    m_TargetPosition = RandomPosition_OnValidBattleAreaEdge();
                    m_RandomPosition_Lock = true;
                }


                m_AIFighterFlightSystem.FlightSystemInterface(0.0f, 1.0f, 1.0f, 0.3f, m_TargetPosition);
            }
            else
            {
                m_AIFighterFlightSystem.FlightSystemInterface(true);
            }
        }
        // spawner
        else
        {
            if (m_AIFighterSpawner != null)
            {
                // Spawner mode uses the same lock pattern, with the horizontal radius around the
                // spawner as its bounds.
                if (IsInSpawnerMaxDistanceRange() == true)
                {
                    m_RandomPosition_Lock = false;
                }
                else if (m_RandomPosition_Lock == false)
                {
                    m_TargetPosition = RandomPosition_AroundSpawner();
                    m_RandomPosition_Lock = true;
                }


                m_AIFighterFlightSystem.FlightSystemInterface(0.0f, 1.0f, 1.0f, 0.3f, m_TargetPosition);
            }
            else
            {
                m_AIFighterFlightSystem.FlightSystemInterface(true);
            }
        }
    }


    public override void OnExit()
    {
        m_AIFighterFlightSystem = null;


        // The tracker is switched off on exit whatever the mode.
        m_RouteProgressTracker.IsActive = false;
        m_RouteProgressTracker = null;


        m_EnvironmentAreaSettings = null;

        m_AIFighterSpawner = null;

        m_MaxDistanceFromSpawner = 0.0f;

        m_RandomPosition_Lock = false;

        m_TargetPosition = Vector3.zero;
    }


    // envi area
    private bool IsInValidBattleArea()
    {
        // Only the X and Z offsets from the settings object's position are compared with half the
        // width and length. Altitude never matters, and the settings object's rotation is not
        // applied here.
        Vector3 deltaPos = m_AIFighterFlightSystem.transform.position - m_EnvironmentAreaSettings.transform.position;
        float deltaPosX = Mathf.Abs(deltaPos.x);
        float deltaPosZ = Mathf.Abs(deltaPos.z);

        if (deltaPosX <= m_EnvironmentAreaSettings.validBattleAreaWidth / 2.0f && deltaPosZ <= m_EnvironmentAreaSettings.validBattleAreaLength / 2.0f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private Vector3 RandomPosition_OnValidBattleAreaEdge()
    {
        Matrix4x4 localToWorldMatrix = m_EnvironmentAreaSettings.transform.localToWorldMatrix;

        float valueX = m_EnvironmentAreaSettings.validBattleAreaWidth / 2.0f;
        float valueZ = m_EnvironmentAreaSettings.validBattleAreaLength / 2.0f;

        // With int bounds, Random.Range excludes the upper bound, so each direction is -1, 0 or 1,
        // and Z is drawn only when X is 0. The result is the midpoint of one of the four edges, or
        // the center when both are 0. For example, width 1000 with X = 1 gives local (500, y, 0).
        float directionX = UnityEngine.Random.Range(-1, 2);
        float directionZ = 0.0f;
        if (directionX == 0.0f)
        {
            directionZ = UnityEngine.Random.Range(-1, 2);
        }

        float localPosX = valueX * directionX;
        float localPosZ = valueZ * directionZ;

        // Altitude above the settings object is the spawner's height, or 2000 without a spawner.
        float localPosYByDefault = k_DefaultPatrolAltitude;
        if (m_AIFighterSpawner != null)
        {
            localPosYByDefault = m_AIFighterSpawner.transform.position.y;
        }


        Vector3 targetPos = new Vector3(localPosX, localPosYByDefault, localPosZ);


        // The local point goes through the settings object's full transform, so its rotation and
        // scale apply to it, including to the altitude value.
        return localToWorldMatrix.MultiplyPoint(targetPos);
    }


    // spawner
    private bool IsInSpawnerMaxDistanceRange()
    {
        // Distance is measured in the horizontal plane only, so height difference from the spawner
        // is ignored, and a fighter exactly on the radius counts as inside.
        if (Vector3.ProjectOnPlane(m_AIFighterFlightSystem.transform.position - m_AIFighterSpawner.transform.position, Vector3.up).magnitude <= m_MaxDistanceFromSpawner)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private Vector3 RandomPosition_AroundSpawner()
    {
        // The goal sits at a uniformly random angle on the radius circle, at the spawner's own
        // height. For example, angle π/2 with radius 500 gives the spawner position plus (0, 0,
        // 500).
        float rangeAngle = UnityEngine.Random.Range(0.0f, 2 * Mathf.PI);
        float localPosX = Mathf.Cos(rangeAngle) * m_MaxDistanceFromSpawner;
        float localPosZ = Mathf.Sin(rangeAngle) * m_MaxDistanceFromSpawner;
        Vector3 localPos = new Vector3(localPosX, 0.0f, localPosZ);


        return m_AIFighterSpawner.transform.position + localPos;
    }


    // system
    private AIFighterFlightSystem m_AIFighterFlightSystem;


    private RouteProgressTracker m_RouteProgressTracker;


    private EnvironmentAreaSettings m_EnvironmentAreaSettings;


    private AIFighterSpawner m_AIFighterSpawner;
    private float m_MaxDistanceFromSpawner;
    /// <summary>
    /// This flag is set once an out-of-bounds goal is drawn and cleared when the fighter is back
    /// inside, so one excursion yields exactly one goal.
    /// </summary>
    private bool m_RandomPosition_Lock;
    private Vector3 m_TargetPosition;


    // default patrol altitude
    private const float k_DefaultPatrolAltitude = 2000.0f;
}
