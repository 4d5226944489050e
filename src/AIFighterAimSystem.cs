/*
 * Each frame it lists every object carrying one of the listed tags that lies inside a forward cone
 * from aimSystemTransform and within sightViewDistance. It keeps or picks one locked target from
 * that list and sets two flags: whether the target is in missile range, and whether it is also
 * inside the narrow gun cone. The state lives in singleTargetStateInfo, which the transition
 * conditions read. SwitchTarget and UnlockSingleTarget only clear the lock, so the next Update
 * picks the new target.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIFighterAimSystem : MonoBehaviour
{
    /// <summary>
    /// Lock state read by other components; currentTargetIndex survives unlocks so SwitchTarget can
    /// step through the sight list.
    /// </summary>
    public class SingleTargetStateInfo
    {
        public GameObject target;

        public bool isTargetInFireGunRange;
        public bool isTargetInMissileAttackRange;

        public int currentTargetIndex;
    }

    public float sightViewDistance = 1000.0f;
    public float attackViewDistance = 500.0f;
    public float attackBestDistance = 250.0f;
    public float avoidCollideWithTargetDistance = 100.0f;
    /// <summary>
    /// Origin and forward direction for every angle and distance test in this class.
    /// </summary>
    public Transform aimSystemTransform;
    public string[] attackTargetTagArray;

    public float fieldOfView = 120.0f;  //Half angle is fieldOfView/2  =  60 
    public float fireGunFieldOfView = 5.0f; // Half angle is fireGunFieldOfView/2  =  2.5 

    public SingleTargetStateInfo singleTargetStateInfo;
    private List<GameObject> m_AttackTargetInSightViewList;

    private float m_HalfFieldOfView;
    private float m_FireGunHalfFieldOfView;

    /// <summary>
    /// Unity runs the first OnEnable before Start, so this flag makes that call skip the reset and
    /// Start does it once.
    /// </summary>
    private bool m_HasBeenInit = false;

    void OnEnable()
    {
        if(!m_HasBeenInit)
        {
            return;
        }

        ResetSettings();
    }

    // Start is called before the first frame update
    void Start()
    {
        ResetSettings();

        m_HasBeenInit = true;
    }

    private void ResetSettings()
    {
        // Cone tests compare against half angles, so 120 allows 60 degrees either side of forward;
        // edits to the public angles only take effect on the next reset.
        m_HalfFieldOfView = fieldOfView / 2;
        m_FireGunHalfFieldOfView = fireGunFieldOfView / 2;

        if (m_AttackTargetInSightViewList == null)
        {
            m_AttackTargetInSightViewList = new List<GameObject>();
        }
        else
        {
            m_AttackTargetInSightViewList.Clear();
        }

        if (singleTargetStateInfo == null)
        {
            singleTargetStateInfo = new SingleTargetStateInfo();
        }
        else
        {
            singleTargetStateInfo.isTargetInMissileAttackRange = false;
            singleTargetStateInfo.isTargetInFireGunRange = false;
            singleTargetStateInfo.target = null;

            singleTargetStateInfo.currentTargetIndex = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilt from scratch every frame; a tag listed twice in attackTargetTagArray would add
        // its objects twice.
        m_AttackTargetInSightViewList.Clear();
        for (int i = 0; i < attackTargetTagArray.Length; i++)
        {
            var attackTargetArray = GameObject.FindGameObjectsWithTag(attackTargetTagArray[i]);
            for (int targetIndex = 0; targetIndex < attackTargetArray.Length; targetIndex++)
            {
                if (attackTargetArray[targetIndex] == this.gameObject)
                {
                    continue;
                }
                if (Vector3.Angle(attackTargetArray[targetIndex].transform.position - aimSystemTransform.position, aimSystemTransform.forward) <= m_HalfFieldOfView && Vector3.Distance(attackTargetArray[targetIndex].transform.position, aimSystemTransform.position) <= sightViewDistance)
                {
                    m_AttackTargetInSightViewList.Add(attackTargetArray[targetIndex]);
                }
            }
        }

        if (m_AttackTargetInSightViewList.Count != 0)
        {
            // An existing lock is kept; a new one is chosen by index modulo the count, e.g. index
            // 4 with 3 candidates locks the one at 1.
            if (singleTargetStateInfo.target == null)
            {
                singleTargetStateInfo.currentTargetIndex = singleTargetStateInfo.currentTargetIndex % m_AttackTargetInSightViewList.Count;
                singleTargetStateInfo.target = m_AttackTargetInSightViewList[singleTargetStateInfo.currentTargetIndex];
            }
        }
        else
        {
            // With nothing in sight the lock drops and the next pick starts from the first
            // candidate.
            UnlockSingleTarget();

            singleTargetStateInfo.currentTargetIndex = 0;
        }

        if (singleTargetStateInfo.target != null && singleTargetStateInfo.target.activeInHierarchy)
        {
            float angle = Vector3.Angle(singleTargetStateInfo.target.transform.position - aimSystemTransform.position, aimSystemTransform.forward);
            float distance = Vector3.Distance(singleTargetStateInfo.target.transform.position, aimSystemTransform.position);

            // Inside the cone and attack distance sets the missile flag, plus the gun flag within
            // the gun half angle; inside the cone between attack and sight distance keeps the lock
            // with both flags off; anything else, or an inactive or destroyed target, releases it.
            if (angle <= m_HalfFieldOfView && distance <= attackViewDistance)
            {
                singleTargetStateInfo.isTargetInMissileAttackRange = true;

                if (angle <= m_FireGunHalfFieldOfView)
                {
                    singleTargetStateInfo.isTargetInFireGunRange = true;
                }
                else
                {
                    singleTargetStateInfo.isTargetInFireGunRange = false;
                }
            }
            else if (angle <= m_HalfFieldOfView && distance > attackViewDistance && distance <= sightViewDistance)
            {
                singleTargetStateInfo.isTargetInMissileAttackRange = false;
                singleTargetStateInfo.isTargetInFireGunRange = false;
            }
            else
            {
                UnlockSingleTarget();
            }
        }
        else
        {
            UnlockSingleTarget();
        }
    }

    /// <summary>
    /// Drops the lock and advances the index, wrapping: with 3 in sight, index 2 becomes 0, and the
    /// next Update locks that candidate.
    /// </summary>
    public void SwitchTarget()
    {
        UnlockSingleTarget();

        if (m_AttackTargetInSightViewList.Count != 0)
        {
            singleTargetStateInfo.currentTargetIndex += 1;
            singleTargetStateInfo.currentTargetIndex = singleTargetStateInfo.currentTargetIndex % m_AttackTargetInSightViewList.Count;
        }
    }

    public void UnlockSingleTarget()
    {
        singleTargetStateInfo.target = null;
        singleTargetStateInfo.isTargetInMissileAttackRange = false;
        singleTargetStateInfo.isTargetInFireGunRange = false;
    }
}
