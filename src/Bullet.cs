/*
 * Moves a pooled projectile with its Rigidbody, but finds hits by casting a ray each frame along
 * the stretch that each detect point (or the transform) travelled since the previous frame, not
 * through physics contacts. OpenFire sets the owner, velocity and launch time, and removes the
 * owner's and the bullet's own layers from the ray mask. OnEnable resets the destroy lock and the
 * position record. A hit spawns the first matching impact effect, damages any LifeSystem on the
 * hit object or its parents, and ends the bullet; running past autoDestroyTime ends it too.
 * BulletDestroy restores the mask and recycles the bullet at most once per activation.
 */
using UnityEngine;

public class Bullet : PoolItem
{
    /// <summary>
    /// Starts as all layers; OpenFire clears bits from it for each shot and BulletDestroy restores
    /// it.
    /// </summary>
    public LayerMask collisionDetectLayer = ~0;

    /// <summary>
    /// Each point is swept separately every frame; when the array is empty, the transform position
    /// is swept instead.
    /// </summary>
    public Transform[] collisionDetectPoints;

    public float speed = 300f;
    /// <summary>
    /// Seconds after OpenFire before the bullet recycles itself without a hit.
    /// </summary>
    public float autoDestroyTime = 3f;
    public int hitDamage = 2;

    [Header("Impact Effect Setting")]
    public ImpactEffectInfo[] impactEffectInfoArray;
    [System.Serializable]
    public class ImpactEffectInfo
    {
        public PoolItem effect;
        public LayerMask hitMatchLayer;

        /// <summary>
        /// Filled in Start from PoolManager for the effect prefab, and hits spawn from it.
        /// </summary>
        public Pool effectPool { get; set; }
    }


    private GameObject m_Owner;
    private Rigidbody m_Rigidbody;
    private LayerMask m_CollisionDetectLayer;

    /// <summary>
    /// Position of each detect point at the end of the last check, which is where the next ray
    /// starts.
    /// </summary>
    private Vector3[] m_PreviousPositionArray;
    private float m_LaunchTime;
    /// <summary>
    /// Set when the bullet is recycled, so a second BulletDestroy in the same activation does
    /// nothing.
    /// </summary>
    private bool m_DestroyLock;

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        //Turn off collision detection
        m_Rigidbody.detectCollisions = false;
        // The configured mask, which each shot's cleanup puts back.
        m_CollisionDetectLayer = collisionDetectLayer;
        // One slot per detect point, or a single slot for the transform when no points are set.
        if (collisionDetectPoints.Length > 0)
        {
            m_PreviousPositionArray = new Vector3[collisionDetectPoints.Length];
        }
        else
        {
            m_PreviousPositionArray = new Vector3[1];
        }
    }
    private void Start()
    {
        for (int effectIndex = 0; effectIndex < impactEffectInfoArray.Length; effectIndex++)
        {
            // Start runs after Awake and OnEnable but before the first Update, so every effect
            // pool exists before any hit can spawn from it.
            impactEffectInfoArray[effectIndex].effectPool = PoolManager.GetInstance().GetPool_AutoCreate(impactEffectInfoArray[effectIndex].effect);
        }
    }

    private void OnEnable()
    {
        //init
        m_DestroyLock = false;
        // Starting the rays from the current positions keeps the first frame from sweeping back to
        // where the bullet was in its last activation.
        CollisionDetectInit();
    }

    private void Update()
    {
        // The timeout is checked before the sweep; if both end the bullet in one frame,
        // m_DestroyLock makes the second BulletDestroy a no-op.
        AutoDestroyUpdate();
        if (collisionDetectPoints.Length > 0)
            MultiPointCollisionDetectUpdate();
        else
            SinglePointCollisionDetectUpdate();
    }

    public void OpenFire(GameObject owner, Vector3 baseVelocity)
    {
        m_Owner = owner;
        //除去自己Layer的碰撞检测
        collisionDetectLayer &= ~(1 << m_Owner.layer);
        collisionDetectLayer &= ~(1 << gameObject.layer);
        // Adding the shooter's velocity makes the bullet keep the shooter's motion plus speed
        // along its own forward axis.
        m_Rigidbody.velocity = baseVelocity + m_Rigidbody.transform.forward * speed;

        // AutoDestroyUpdate measures the lifetime from this moment.
        m_LaunchTime = Time.time;
    }

    private void CollisionDetectInit()
    {
        if (collisionDetectPoints.Length > 0)
        {
            for (int i = 0; i < collisionDetectPoints.Length; i++)
            {
                m_PreviousPositionArray[i] = collisionDetectPoints[i].position;
            }
        }
        else
        {
            m_PreviousPositionArray[0] = transform.position;
        }
    }

    private void MultiPointCollisionDetectUpdate()
    {
        for (int i = 0; i < collisionDetectPoints.Length; i++)
        {
            Vector3 point = collisionDetectPoints[i].position;
            Vector3 lastPosition = m_PreviousPositionArray[i];

            Vector3 displacement = point - lastPosition;
            Vector3 direction_Forward = displacement.normalized;
            float distance = displacement.magnitude;
            Debug.DrawLine(lastPosition, lastPosition + direction_Forward * distance, Color.blue);

            RaycastHit hitInfo;
            // Sweeps from the last recorded position to the current one and ignores triggers. At
            // speed 300 and 60 frames per second that is 5 units per frame, all covered by one ray
            // even though the Rigidbody detects no collisions.
            bool result = Physics.Raycast(lastPosition, direction_Forward, out hitInfo, distance, collisionDetectLayer.value, QueryTriggerInteraction.Ignore);

            m_PreviousPositionArray[i] = point;// Change position record

            if (result)
            {
                Vector3 hitPoint = hitInfo.point;
                Vector3 hitNormal = hitInfo.normal;

                int layer = hitInfo.transform.gameObject.layer;
                for (int effectIndex = 0; effectIndex < impactEffectInfoArray.Length; effectIndex++)
                {
                    var impactEffectInfo = impactEffectInfoArray[effectIndex];
                    if (impactEffectInfo.hitMatchLayer.Contains(layer))
                    {
                        // The effect is placed 1.5 units out along the surface normal and faces
                        // along it.
                        impactEffectInfo.effectPool.SpawnGameObjectPoolItem(hitPoint + hitNormal * 1.5f, Quaternion.LookRotation(hitNormal));
                        break;
                    }
                }

                // Searches the hit object and its parents, so hitting a collider on a child part
                // still damages the object that owns the LifeSystem.
                LifeSystem lifeSystem = hitInfo.transform.gameObject.GetComponentInParent<LifeSystem>();
                if (lifeSystem != null)
                {
                    lifeSystem.ReduceLife(hitDamage);
                }

                BulletDestroy();
                // The first point that hits ends the sweep, so a multi-point bullet applies damage
                // and spawns an effect at most once per frame.
                break;
            }
        }
    }
    /// <summary>
    /// Same sweep as the multi-point version, with the transform position as the only point.
    /// </summary>
    private void SinglePointCollisionDetectUpdate()
    {
        Vector3 position = transform.position;
        Vector3 lastPosition = m_PreviousPositionArray[0];

        Vector3 displacement = position - lastPosition;
        Vector3 direction_Forward = displacement.normalized;
        float distance = displacement.magnitude;
        Debug.DrawLine(lastPosition, lastPosition + direction_Forward * distance, Color.blue);

        RaycastHit hitInfo;
        bool result = Physics.Raycast(lastPosition, direction_Forward, out hitInfo, distance, collisionDetectLayer.value, QueryTriggerInteraction.Ignore);

        m_PreviousPositionArray[0] = position;// Change position record

        if (result)
        {
            Vector3 hitPoint = hitInfo.point;
            Vector3 hitNormal = hitInfo.normal;

            int layer = hitInfo.transform.gameObject.layer;
            for (int effectIndex = 0; effectIndex < impactEffectInfoArray.Length; effectIndex++)
            {
                var impactEffectInfo = impactEffectInfoArray[effectIndex];
                if (impactEffectInfo.hitMatchLayer.Contains(layer))
                {
                    impactEffectInfo.effectPool.SpawnGameObjectPoolItem(hitPoint + hitNormal * 1.5f, Quaternion.LookRotation(hitNormal));
                    break;
                }
            }

            LifeSystem lifeSystem = hitInfo.transform.gameObject.GetComponentInParent<LifeSystem>();
            if (lifeSystem != null)
            {
                lifeSystem.ReduceLife(hitDamage);
            }

            BulletDestroy();
        }
    }

    private void AutoDestroyUpdate()
    {
        if (Time.time - m_LaunchTime > autoDestroyTime)
        {
            BulletDestroy();
        }
    }

    private void BulletDestroy()
    {
        if (m_DestroyLock)
            return;
        m_DestroyLock = true;

        // Puts back the configured mask that OpenFire narrowed before the bullet returns to the pool.
        collisionDetectLayer = m_CollisionDetectLayer;
        m_Owner = null;

        // Recycle is called last, after the mask and owner are reset, so the pooled bullet is
        // ready for its next OpenFire.
        Recycle();
    }
}
