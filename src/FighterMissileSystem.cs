/*
 * Drives a fighter's two weapon modes. Single-target aim fires general missiles one mount at a
 * time, and multi-target aim locks one target per special-missile mount, then fires all mounts at
 * once. Each frame Update runs the aim pass for the current AimMode, which rebuilds the sight
 * lists from tagged objects, advances lock state and redraws the HUD markers. The missile pass
 * then counts down reloads and refreshes the ammo text. The launch methods read the lock state in
 * singleTargetStateInfo and multiTargetStateInfo, so a missile gets a target only if the aim pass
 * has already locked it. A mode switch clears both lock states before it changes AimMode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviour on the fighter. Its own transform gives the position used for velocity and
/// horizontal distance, while aimSystemTransform gives the aim origin and forward axis.
/// </summary>
public class FighterMissileSystem : MonoBehaviour
{
    [Header("Aim System Properties")]
    public Transform aimSystemTransform;
    /// <summary>
    /// Targets and allies must be within this distance of aimSystemTransform, and inside the view
    /// cone, to enter the sight lists and get HUD markers.
    /// </summary>
    public float sightViewDistance;
    /// <summary>
    /// Distance for attack range. A target past this distance but within sightViewDistance is still
    /// marked on the HUD, but it cannot be locked in single mode or assigned to a slot in multi
    /// mode.
    /// </summary>
    public float attackViewDistance;
    /// <summary>
    /// Full cone angle in degrees. It is halved in AimSystemInitialize because Vector3.Angle
    /// measures from the forward axis, so 60 allows 30 degrees to each side.
    /// </summary>
    public float fieldOfView;
    /// <summary>
    /// Tags searched every frame with GameObject.FindGameObjectsWithTag. The fighter's own
    /// GameObject is skipped even if it carries one of these tags.
    /// </summary>
    public string[] targetTagArray;
    public string[] allyTagArray;
    /// <summary>
    /// Rebuilt on every aim pass. Both sight lists feed the HUD marker loops, and
    /// m_TargetInSightViewList also supplies the single-mode candidates indexed by
    /// currentTargetIndex.
    /// </summary>
    private List<GameObject> m_AllyInSightViewList;
    private List<GameObject> m_TargetInSightViewList;
    /// <summary>
    /// Multi mode only: targets inside both the view cone and attackViewDistance. The slots' new
    /// targets are picked from here, starting at selectTargetStartIndex.
    /// </summary>
    private List<GameObject> m_TargetInAttackViewList;
    /// <summary>
    /// Multi-mode scratch list that is either empty or holds exactly one entry per slot, possibly
    /// with repeated targets. Its entries are copied into each slot's newTarget.
    /// </summary>
    private List<GameObject> m_TargetList;
    public SingleTargetStateInfo singleTargetStateInfo;
    public MultiTargetStateInfo multiTargetStateInfo;
    /// <summary>
    /// Holds the serialized HUD setup plus the runtime state shared by every draw method: the
    /// marker pool, the per-object marker dictionary and the unit marker size.
    /// </summary>
    public AimSystemHUDInfo m_AimSystemHUDInfo;
    public AimMode CurrentAimMode { get; set; }
    /// <summary>
    /// When true, multi-mode targets are ordered by their horizontal HUD position before
    /// assignment, so slot 0 receives the leftmost target.
    /// </summary>
    public bool sortTargetList;
    private float m_HalfFieldOfView;

    [Header("Missile System Properties")]
    public MissileInfo[] generalMissileInfoArray;
    /// <summary>
    /// One entry per special missile mount. Its length also fixes the number of multi-target slots
    /// and HUD lock indicators, so index i lines up across all three.
    /// </summary>
    public MissileInfo[] specialMissileInfoArray;
    public GameObject generalMissileUIPanel;
    public GameObject specialMissileUIPanel;
    public Text generalMissileNumText;
    public Text specialMissileNumText;
    public PoolItem generalMisslePrefab;
    public PoolItem specialMisslePrefab;
    /// <summary>
    /// Seconds before an emptied mount reloads. It is also the denominator of the reload fill
    /// fraction in MissileSystemUpdate.
    /// </summary>
    public float generalMissileReloadTime = 6f;
    public float specialMissileReloadTime = 6f;
    /// <summary>
    /// Total stock, counting missiles already on the mounts. Negative values are clamped to zero at
    /// start.
    /// </summary>
    public int generalMissileNum = 100;
    public int specialMissileNum = 36;
    /// <summary>
    /// Remaining stock, counting loaded missiles. It is decremented on every launch, in infinite
    /// mode too, where the HUD shows ∞ instead of this number.
    /// </summary>
    private int m_GeneraMissileCurrentNum;
    private int m_SpecialMissileCurrentNum;
    public bool generalMissileInfinite;
    public bool specialMissileInfinite;
    private Pool m_GeneralMissilePool;
    private Pool m_SpecialMissilePool;
    /// <summary>
    /// Next general mount to fire. It advances modulo generalMissileInfoArray.Length only after a
    /// loaded mount fires or starts its launch animation.
    /// </summary>
    private int m_GeneralMissileIndex;

    [Header("SFX")]
    public AudioSource switchToSpecialMissile;
    public AudioSource switchToGeneralMissle;
    /// <summary>
    /// The lock sound is turned on and off by enabling or disabling this AudioSource component, not
    /// by calling Play.
    /// </summary>
    public AudioSource targetLockedSound;

    /// <summary>
    /// Raised on every aim pass. Single mode passes the selected target; multi mode passes the
    /// horizontally farthest assigned target. The argument is null when there is none.
    /// </summary>
    public event Action<GameObject> AttackTargetEvent;

    /// <summary>
    /// Velocity from the difference in position between physics steps; it is handed to every
    /// launched missile.
    /// </summary>
    private Vector3 m_FighterCurrentVelocity;
    private Vector3 m_FighterPreviousFramePos;
    /// <summary>
    /// Looked up among child components at start and used only by the animation-driven switch and
    /// launch methods.
    /// </summary>
    private FighterAnimationSystem m_FighterAnimationSystem;


    /// <summary>
    /// Start runs before the first FixedUpdate, so m_FighterPreviousFramePos is set before the
    /// first velocity sample.
    /// </summary>
    private void Start()
    {
        AimSystemInitialize();
        MissileSystemInitialize();
    }

    private void FixedUpdate()
    {
        // Sampled in FixedUpdate, where Time.deltaTime returns the fixed timestep, so the velocity
        // follows physics steps rather than rendered frames.
        CalculateFighterCurrentVelocity();
    }

    // Update is called once per frame
    private void Update()
    {
        AimSystemUpdate();

        MissileSystemUpdate();
    }

    private void AimSystemInitialize()
    {
        // The fighter starts in single-target mode. Multi mode is entered only through
        // SwitchAimMode or SwitchMissileType_AnimationEvent.
        CurrentAimMode = AimMode.SingleTarget;
        m_HalfFieldOfView = fieldOfView / 2f;
        m_AllyInSightViewList = new List<GameObject>();
        m_TargetInSightViewList = new List<GameObject>();
        m_TargetInAttackViewList = new List<GameObject>();
        m_TargetList = new List<GameObject>();
        singleTargetStateInfo = new SingleTargetStateInfo();
        // One target slot per special missile mount.
        multiTargetStateInfo = new MultiTargetStateInfo(specialMissileInfoArray.Length);

        // Maps each scene object to the HUD marker currently drawn for it. The list is scratch
        // space for removals made after enumeration.
        m_AimSystemHUDInfo.AimSystemGameObject_UIItemDic = new Dictionary<GameObject, GameObject>();
        m_AimSystemHUDInfo.ClearInvalidUIItemList = new List<GameObject>();

        // Marker size scales with the panel diagonal. A 1920 by 1080 panel has a diagonal of about
        // 2203, and times the default scale 0.03 that gives square markers of about 66 units.
        float width = m_AimSystemHUDInfo.UIPanel.rect.width;
        float height = m_AimSystemHUDInfo.UIPanel.rect.height;
        float diagonalLength = Mathf.Sqrt(width * width + height * height);
        m_AimSystemHUDInfo.UnitUIItemSize = Vector2.one * diagonalLength * m_AimSystemHUDInfo.unitUIItemSizeScale;
        // Markers come from a PoolManager pool for the marker prefab. They are returned with
        // Recycle when their object leaves view or becomes inactive.
        m_AimSystemHUDInfo.UIItemPool = PoolManager.GetInstance().GetPool_AutoCreate(m_AimSystemHUDInfo.UIItemPrefab);

        m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.sizeDelta = m_AimSystemHUDInfo.UnitUIItemSize;
        // The cursor's design-time position is kept so every reset can snap the cursor back before
        // hiding it.
        m_AimSystemHUDInfo.aimSingleTargetHUDInfo.AimCursorOriginalAnchoredPos = m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.anchoredPosition;
        m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.gameObject.SetActive(false);

        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.sizeDelta = m_AimSystemHUDInfo.UnitUIItemSize;
        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.AimCursorOriginalAnchoredPos = m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.anchoredPosition;
        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.gameObject.SetActive(false);

        // One lock indicator per special mount, all starting in the unlocked colour.
        // DrawMultiTargetMissileAimStateImageUI recolours them by lock count.
        int missileUINumber = specialMissileInfoArray.Length;
        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.MissileAimUIImageArray = new Image[missileUINumber];
        for (int i = 0; i < m_AimSystemHUDInfo.aimMultiTargetHUDInfo.MissileAimUIImageArray.Length; i++)
        {
            Transform missileAimUIPanel = m_AimSystemHUDInfo.aimMultiTargetHUDInfo.missileAimUIPanel;
            Image missileAimUIImage = GameObject.Instantiate(m_AimSystemHUDInfo.aimMultiTargetHUDInfo.missileAimUI, missileAimUIPanel).GetComponent<Image>();
            m_AimSystemHUDInfo.aimMultiTargetHUDInfo.MissileAimUIImageArray[i] = missileAimUIImage;
            m_AimSystemHUDInfo.aimMultiTargetHUDInfo.MissileAimUIImageArray[i].color = m_AimSystemHUDInfo.aimMultiTargetHUDInfo.missileAimUIItemUnLockedColor;
        }
    }

    private void AimSystemUpdate()
    {
        // Only the active mode's state is advanced and drawn. Both states were cleared on the last
        // switch, so the idle mode holds nothing stale.
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            AimSingleTarget();
            DrawAimSingleTargetUI();
        }
        else
        {
            AimMultiTarget();
            DrawAimMultiTargetUI();
        }
    }

    private void SwitchAimMode()
    {
        // Both lock states are cleared before the flip, so no lock, cursor or lock sound from the
        // previous mode survives the switch.
        UnlockSingleTarget();
        UnLockMultiTarget();
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            CurrentAimMode = AimMode.MultiTarget;
            ShowAimMultiTargetUIPanel(true);
        }
        else
        {
            CurrentAimMode = AimMode.SingleTarget;
            ShowAimMultiTargetUIPanel(false);
        }
    }

    /// <summary>
    /// Moves the selection to the next candidate in the current mode. The index wraps with modulo:
    /// with 3 targets, index 2 goes to 0.
    /// </summary>
    public void SwitchTarget()
    {
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            // Unlocking clears isSelectTarget, so the next AimSingleTarget picks the target at the
            // new index and the cursor lock starts over.
            UnlockSingleTarget();
            if (m_TargetInSightViewList.Count != 0)
            {
                singleTargetStateInfo.currentTargetIndex++;
                singleTargetStateInfo.currentTargetIndex = singleTargetStateInfo.currentTargetIndex % m_TargetInSightViewList.Count;
            }
        }
        else
        {
            // In multi mode the start offset rotates, which shifts which attack-range targets fill
            // the slots on the next pass. All slot locks are dropped first.
            UnLockMultiTarget();
            if (m_TargetInAttackViewList.Count != 0)
            {
                multiTargetStateInfo.selectTargetStartIndex++;
                multiTargetStateInfo.selectTargetStartIndex = multiTargetStateInfo.selectTargetStartIndex % m_TargetInAttackViewList.Count;
            }
        }
    }

    /// <summary>
    /// Exactly one of the two switch sounds is left enabled, chosen by the flag.
    /// </summary>
    private void SwitchToUseSpecialMissile(bool specicalMissile)
    {
        if (specicalMissile)
        {
            switchToSpecialMissile.enabled = true;
            switchToGeneralMissle.enabled = false;
        }
        else
        {
            switchToSpecialMissile.enabled = false;
            switchToGeneralMissle.enabled = true;
        }
    }

    private void AimSingleTarget()
    {
        // Both lists are rebuilt from scratch every frame. Objects that leave the view lose their
        // HUD markers inside UpdateGameObjectList.
        UpdateGameObjectList(m_AllyInSightViewList, allyTagArray);
        UpdateGameObjectList(m_TargetInSightViewList, targetTagArray);
        if (m_TargetInSightViewList.Count != 0)
        {
            // A selected target is kept across frames even if the list order changes. A new one is
            // chosen only after an unlock clears isSelectTarget.
            if (!singleTargetStateInfo.isSelectTarget)
            {
                // The stored index is wrapped again because the list may have shrunk since it was
                // set. For example, index 4 with 3 candidates selects entry 1.
                singleTargetStateInfo.currentTargetIndex = singleTargetStateInfo.currentTargetIndex % m_TargetInSightViewList.Count;
                singleTargetStateInfo.target = m_TargetInSightViewList[singleTargetStateInfo.currentTargetIndex];
                singleTargetStateInfo.isSelectTarget = true;
            }
        }
        else
        {
            // With no candidates, the selection and index reset, so the next target to appear is
            // taken from index 0.
            UnlockSingleTarget();
            singleTargetStateInfo.currentTargetIndex = 0;
        }

        // Three outcomes. Inside the cone and within attackViewDistance, the target is marked in
        // range. Outside the cone or beyond sightViewDistance, it is dropped. In between, it stays
        // selected but loses range and lock.
        if (singleTargetStateInfo.target != null && singleTargetStateInfo.target.activeInHierarchy)
        {
            if (Vector3.Angle(singleTargetStateInfo.target.transform.position - aimSystemTransform.position, aimSystemTransform.forward) <= m_HalfFieldOfView
            && Vector3.Distance(singleTargetStateInfo.target.transform.position, aimSystemTransform.position) <= attackViewDistance)
            {
                singleTargetStateInfo.isTargetInAttackRange = true;
            }
            else
            {
                // Reached when the target is outside the cone or past attackViewDistance. Only the
                // band between attack and sight distance inside the cone keeps the selection.
                if (Vector3.Angle(singleTargetStateInfo.target.transform.position - aimSystemTransform.position, aimSystemTransform.forward) > m_HalfFieldOfView
                || Vector3.Distance(singleTargetStateInfo.target.transform.position, aimSystemTransform.position) > sightViewDistance)
                {
                    UnlockSingleTarget();
                }
                else
                {
                    // The target is kept but the lock is cleared, so the cursor must travel again
                    // once the target re-enters attack range.
                    singleTargetStateInfo.isTargetInAttackRange = false;
                    singleTargetStateInfo.isTargetLocked = false;
                    PlayTargetLockedSound(false);
                }
            }
        }
        else
        {
            UnlockSingleTarget();
        }

        // Sent every frame through SafeEvent.Invoke, including null after an unlock.
        SafeEvent.Invoke<GameObject>(AttackTargetEvent, singleTargetStateInfo.target);
    }

    /// <summary>
    /// Full single-mode reset: selection, range and lock flags, the cursor and the lock sound.
    /// </summary>
    private void UnlockSingleTarget()
    {
        singleTargetStateInfo.target = null;
        singleTargetStateInfo.isTargetInAttackRange = false;
        singleTargetStateInfo.isTargetLocked = false;
        singleTargetStateInfo.isSelectTarget = false;
        ResetAimSingleTargetCursorUI();
        PlayTargetLockedSound(false);
    }

    private void DrawAimSingleTargetUI()
    {
        // Marker size is recomputed every frame so it follows changes in panel size.
        float width = m_AimSystemHUDInfo.UIPanel.rect.width;
        float height = m_AimSystemHUDInfo.UIPanel.rect.height;
        float diagonalLength = Mathf.Sqrt(width * width + height * height);
        m_AimSystemHUDInfo.UnitUIItemSize = Vector2.one * diagonalLength * m_AimSystemHUDInfo.unitUIItemSizeScale;

        // Markers of destroyed or inactive objects are recycled first, so the draws below never
        // reuse them.
        ClearInvalidTargetAndUIItemInDictionary();

        for (int i = 0; i < m_AllyInSightViewList.Count; i++)
        {
            GameObject ally = m_AllyInSightViewList[i];
            if (ally != null && ally.activeInHierarchy)
            {
                DrawGameObjectCorrespondingUIItemOnScreen(ally
                                                        , m_AimSystemHUDInfo.allyUILabelName
                                                        , ally.name
                                                        , m_AimSystemHUDInfo.allyUILabelColor
                                                        , m_AimSystemHUDInfo.allyUISpriteItem
                                                        , false);
            }
        }

        // The cursor updates before the target markers, so a lock reached this frame already shows
        // the locked sprite.
        DrawAimSingleTargetProcessCursorUI();

        for (int i = 0; i < m_TargetInSightViewList.Count; i++)
        {
            GameObject target = m_TargetInSightViewList[i];
            if (target != null && target.activeInHierarchy)
            {
                // The selected target flashes while unlocked, then switches to the locked sprite
                // without flashing once it is locked in range. Every other candidate gets the
                // plain target sprite.
                if (target == singleTargetStateInfo.target)
                {
                    if (singleTargetStateInfo.isTargetInAttackRange && singleTargetStateInfo.isTargetLocked)
                    {
                        DrawGameObjectCorrespondingUIItemOnScreen(target
                                                                , m_AimSystemHUDInfo.targetUILabelName
                                                                , target.name
                                                                , m_AimSystemHUDInfo.targetUILabelColor
                                                                , m_AimSystemHUDInfo.aimSingleTargetHUDInfo.targetLockedUISpriteItem
                                                                , false);
                    }
                    else
                    {
                        DrawGameObjectCorrespondingUIItemOnScreen(target
                                                                , m_AimSystemHUDInfo.targetUILabelName
                                                                , target.name
                                                                , m_AimSystemHUDInfo.targetUILabelColor
                                                                , m_AimSystemHUDInfo.targetUISpriteItem
                                                                , true);
                    }
                }
                else
                {
                    DrawGameObjectCorrespondingUIItemOnScreen(target
                                                            , m_AimSystemHUDInfo.targetUILabelName
                                                            , target.name
                                                            , m_AimSystemHUDInfo.targetUILabelColor
                                                            , m_AimSystemHUDInfo.targetUISpriteItem
                                                            , false);
                }
            }
        }
    }

    /// <summary>
    /// Moves the cursor toward the selected target's point on the HUD panel, but only while that
    /// target is in attack range and not yet locked. In every other case the cursor is hidden and
    /// reset.
    /// </summary>
    private void DrawAimSingleTargetProcessCursorUI()
    {
        if (singleTargetStateInfo.target != null && singleTargetStateInfo.target.activeInHierarchy)
        {
            if (singleTargetStateInfo.isTargetInAttackRange && !singleTargetStateInfo.isTargetLocked)
            {
                if (!m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.gameObject.activeInHierarchy)
                {
                    m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.gameObject.SetActive(true);
                }

                // The world position is mapped to screen space with the main camera, then into the
                // panel's local space with the UI camera, the same mapping the markers use.
                Vector3 screenPos = Camera.main.WorldToScreenPoint(singleTargetStateInfo.target.transform.position);
                Vector2 desPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_AimSystemHUDInfo.UIPanel, screenPos, m_AimSystemHUDInfo.UICamera, out desPos);
                // MoveTowards moves at most aimCursorSpeed units per second, so at the default 200
                // a target 100 units from the cursor locks after about half a second. The goal is
                // recomputed every frame, so a moving target is chased.
                m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.anchoredPosition = Vector3.MoveTowards(
                                                                                      m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.anchoredPosition,
                                                                                      desPos,
                                                                                      Time.deltaTime * m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursorSpeed);

                // MoveTowards lands exactly on the goal once it is within one step, so this
                // equality marks arrival. The lock is then set, the sound starts and the cursor is
                // hidden.
                if (m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.anchoredPosition == desPos)
                {
                    singleTargetStateInfo.isTargetLocked = true;
                    PlayTargetLockedSound(true);
                    ResetAimSingleTargetCursorUI();
                }
            }
            else
            {
                ResetAimSingleTargetCursorUI();
            }
        }
        else
        {
            ResetAimSingleTargetCursorUI();
        }
    }

    /// <summary>
    /// Resizing to the current unit size when hiding keeps the cursor matched to the marker size
    /// the next time it appears.
    /// </summary>
    private void ResetAimSingleTargetCursorUI()
    {
        m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.sizeDelta = m_AimSystemHUDInfo.UnitUIItemSize;
        m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.anchoredPosition = m_AimSystemHUDInfo.aimSingleTargetHUDInfo.AimCursorOriginalAnchoredPos;
        m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Multi-mode aim. Builds the sight and attack lists, fills every slot with an attack-range
    /// target starting at selectTargetStartIndex and wrapping around, and reports the horizontally
    /// farthest chosen target.
    /// </summary>
    private void AimMultiTarget()
    {
        UpdateGameObjectList(m_AllyInSightViewList, allyTagArray);

        // The target scan is done here rather than through UpdateGameObjectList, so the
        // attack-range subset is built in the same pass.
        m_TargetInSightViewList.Clear();
        m_TargetInAttackViewList.Clear();
        m_TargetList.Clear();
        for (int i = 0; i < targetTagArray.Length; i++)
        {
            GameObject[] targetArray = GameObject.FindGameObjectsWithTag(targetTagArray[i]);
            foreach (var target in targetArray)
            {
                if (target != gameObject)
                {
                    if (Vector3.Angle(target.transform.position - aimSystemTransform.position, aimSystemTransform.forward) <= m_HalfFieldOfView
                        && Vector3.Distance(target.transform.position, aimSystemTransform.position) <= sightViewDistance)
                    {
                        m_TargetInSightViewList.Add(target);
                        // The attack list is a subset of the sight list, because a target must
                        // also pass the cone and sight-distance test to reach this check.
                        if (Vector3.Distance(target.transform.position, aimSystemTransform.position) <= attackViewDistance)
                        {
                            m_TargetInAttackViewList.Add(target);
                        }
                    }
                    else
                    {
                        ClearGameObjectCorrespondingUIItem(target);
                    }
                }
            }
        }

        // Stays null when nothing is in attack range, so the event then reports no target.
        GameObject maxDistanceTarget = null;
        if (m_TargetInAttackViewList.Count != 0)
        {
            // Wrapped because the attack list may have shrunk since SwitchTarget advanced the
            // offset.
            multiTargetStateInfo.selectTargetStartIndex = multiTargetStateInfo.selectTargetStartIndex % m_TargetInAttackViewList.Count;
            int index = multiTargetStateInfo.selectTargetStartIndex;
            float maxDistance = 0;
            // Fills one entry per slot, wrapping around the attack list. With targets A and B,
            // four slots and start index 1, the list becomes B, A, B, A, so one target can occupy
            // several slots.
            for (int i = 0; i < multiTargetStateInfo.targetStateInfoArray.Length; i++)
            {
                index = index % m_TargetInAttackViewList.Count;
                GameObject target = m_TargetInAttackViewList[index];
                m_TargetList.Add(target);
                index++;
                // Distance is measured from the fighter on the horizontal plane. Because the
                // comparison is >= and the maximum starts at 0, the first target is always taken
                // and later ties win.
                float distance = DistanceOnXZPlane(transform.position, target.transform.position);
                if (distance >= maxDistance)
                {
                    maxDistance = distance;
                    maxDistanceTarget = target;
                }
            }
        }

        // m_TargetList is either empty or has exactly one entry per slot, so the copy below never
        // runs past its end. With zero slots it stays empty and nothing below indexes the slot
        // array.
        if (m_TargetList.Count != 0)
        {
            if (sortTargetList)
            {
                // Sorting only changes which slot gets which target. The farthest target was
                // already chosen, so the event argument is unaffected.
                m_TargetList.Sort(SortByAnchoredPos_X);
            }

            for (int i = 0; i < multiTargetStateInfo.targetStateInfoArray.Length; i++)
            {
                multiTargetStateInfo.targetStateInfoArray[i].newTarget = m_TargetList[i];
            }
            // Marks that slots hold targets, so the unlock below runs once when the attack list
            // empties rather than every frame.
            multiTargetStateInfo.isAllNewTargetNull = false;
        }
        else
        {
            if (!multiTargetStateInfo.isAllNewTargetNull)
            {
                UnLockMultiTarget();
                multiTargetStateInfo.selectTargetStartIndex = 0;
            }
        }

        SafeEvent.Invoke<GameObject>(AttackTargetEvent, maxDistanceTarget);
    }

    /// <summary>
    /// Clears every slot, restarts locking at slot 0 and stops the lock sound.
    /// selectTargetStartIndex is left unchanged.
    /// </summary>
    private void UnLockMultiTarget()
    {
        for (int i = 0; i < multiTargetStateInfo.targetStateInfoArray.Length; i++)
        {
            multiTargetStateInfo.targetStateInfoArray[i].newTarget = null;
            multiTargetStateInfo.targetStateInfoArray[i].currentTarget = null;
            multiTargetStateInfo.targetStateInfoArray[i].isLockingCurrentTarget = false;
            multiTargetStateInfo.targetStateInfoArray[i].isLockedCurrentTarget = false;
        }
        multiTargetStateInfo.currentIndex = 0;
        multiTargetStateInfo.isAllNewTargetNull = true;
        PlayTargetLockedSound(false);
    }

    /// <summary>
    /// True when some slot has finished locking on this object: its newTarget and currentTarget
    /// both equal the object, the locked flag is set, and no lock is in progress.
    /// </summary>
    private bool IsMultiTargetStateArrayContains(GameObject targetGameObject)
    {
        MultiTargetStateInfo.TargetStateInfo[] targetStateArray = multiTargetStateInfo.targetStateInfoArray;
        for (int i = 0; i < targetStateArray.Length; i++)
        {
            if (targetStateArray[i].newTarget == targetGameObject
            && targetStateArray[i].currentTarget == targetGameObject
            && !targetStateArray[i].isLockingCurrentTarget
            && targetStateArray[i].isLockedCurrentTarget)
            {
                return true;
            }
        }
        return false;
    }

    private void ShowAimMultiTargetUIPanel(bool value)
    {
        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimMultiTargetPanel.gameObject.SetActive(value);
    }

    /// <summary>
    /// Same order as the single-mode draw: resize, purge invalid markers, draw allies, update the
    /// cursor, draw targets, then recolour the per-slot lock indicators.
    /// </summary>
    private void DrawAimMultiTargetUI()
    {
        float width = m_AimSystemHUDInfo.UIPanel.rect.width;
        float height = m_AimSystemHUDInfo.UIPanel.rect.height;
        float diagonalLength = Mathf.Sqrt(width * width + height * height);
        m_AimSystemHUDInfo.UnitUIItemSize = Vector2.one * diagonalLength * m_AimSystemHUDInfo.unitUIItemSizeScale;

        ClearInvalidTargetAndUIItemInDictionary();

        for (int i = 0; i < m_AllyInSightViewList.Count; i++)
        {
            GameObject ally = m_AllyInSightViewList[i];
            if (ally != null && ally.activeInHierarchy)
            {
                DrawGameObjectCorrespondingUIItemOnScreen(ally
                                                        , m_AimSystemHUDInfo.allyUILabelName
                                                        , ally.name
                                                        , m_AimSystemHUDInfo.allyUILabelColor
                                                        , m_AimSystemHUDInfo.allyUISpriteItem
                                                        , false);
            }
        }

        DrawAimMultiTargetProcessCursorUI();

        for (int i = 0; i < m_TargetInSightViewList.Count; i++)
        {
            GameObject target = m_TargetInSightViewList[i];
            if (target != null && target.activeInHierarchy)
            {
                // A target locked in any slot gets the locked sprite. No multi-mode marker
                // flashes.
                if (IsMultiTargetStateArrayContains(target))
                {
                    DrawGameObjectCorrespondingUIItemOnScreen(target
                                                            , m_AimSystemHUDInfo.targetUILabelName
                                                            , target.name
                                                            , m_AimSystemHUDInfo.targetUILabelColor
                                                            , m_AimSystemHUDInfo.aimMultiTargetHUDInfo.targetLockedUISpriteItem
                                                            , false);
                }
                else
                {
                    DrawGameObjectCorrespondingUIItemOnScreen(target
                                                            , m_AimSystemHUDInfo.targetUILabelName
                                                            , target.name
                                                            , m_AimSystemHUDInfo.targetUILabelColor
                                                            , m_AimSystemHUDInfo.targetUISpriteItem
                                                            , false);
                }
            }
        }

        DrawMultiTargetMissileAimStateImageUI();
    }

    /// <summary>
    /// The lock sound plays only when there is at least one slot and every slot is locked.
    /// Indicators are filled by count, so with 2 of 4 slots locked the first two images turn the
    /// locked colour, whichever slots hold the locks.
    /// </summary>
    private void DrawMultiTargetMissileAimStateImageUI()
    {
        int lockedTargetNum = multiTargetStateInfo.LockedTargetNum();
        if (lockedTargetNum == multiTargetStateInfo.targetStateInfoArray.Length && multiTargetStateInfo.targetStateInfoArray.Length != 0)
        {
            PlayTargetLockedSound(true);
        }
        else
        {
            PlayTargetLockedSound(false);
        }

        for (int i = 0; i < multiTargetStateInfo.targetStateInfoArray.Length; i++)
        {
            if (i < lockedTargetNum)
            {
                m_AimSystemHUDInfo.aimMultiTargetHUDInfo.MissileAimUIImageArray[i].color = m_AimSystemHUDInfo.aimMultiTargetHUDInfo.missileAimUIItemLockedColor;
            }
            else
            {
                m_AimSystemHUDInfo.aimMultiTargetHUDInfo.MissileAimUIImageArray[i].color = m_AimSystemHUDInfo.aimMultiTargetHUDInfo.missileAimUIItemUnLockedColor;
            }
        }
    }

    /// <summary>
    /// Steps the multi-target lock sequence. Only the slot at currentIndex is ever locking. Its
    /// cursor travels to that slot's target, and on arrival the slot is marked locked and
    /// currentIndex moves on.
    /// </summary>
    private void DrawAimMultiTargetProcessCursorUI()
    {
        // Nothing is assigned yet, or all slots were just unlocked, so the cursor stays hidden.
        if (multiTargetStateInfo.isAllNewTargetNull)
        {
            ResetAimMultiTargetCursorUI();
        }
        else
        {
            // Slots other than the active one are resynced when their assignment changed. Each
            // takes its new target, or is cleared if that target is missing or inactive, and loses
            // any lock, so it must be locked again when currentIndex reaches it.
            for (int i = 0; i < multiTargetStateInfo.targetStateInfoArray.Length; i++)
            {
                if (i != multiTargetStateInfo.currentIndex && multiTargetStateInfo.targetStateInfoArray[i].currentTarget != multiTargetStateInfo.targetStateInfoArray[i].newTarget)
                {
                    if (multiTargetStateInfo.targetStateInfoArray[i].newTarget == null
                        || !multiTargetStateInfo.targetStateInfoArray[i].newTarget.activeInHierarchy)
                    {
                        multiTargetStateInfo.targetStateInfoArray[i].currentTarget = null;
                        multiTargetStateInfo.targetStateInfoArray[i].isLockedCurrentTarget = false;
                        multiTargetStateInfo.targetStateInfoArray[i].isLockingCurrentTarget = false;
                    }
                    else
                    {
                        multiTargetStateInfo.targetStateInfoArray[i].currentTarget = multiTargetStateInfo.targetStateInfoArray[i].newTarget;
                        multiTargetStateInfo.targetStateInfoArray[i].isLockedCurrentTarget = false;
                        multiTargetStateInfo.targetStateInfoArray[i].isLockingCurrentTarget = false;
                    }
                }
            }

            // The active slot has not finished locking.
            if (!multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockedCurrentTarget)
            {
                GameObject newTarget = multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].newTarget;
                // The active slot has no usable target, so locking stops and the cursor is hidden.
                // currentIndex does not advance, so the sequence waits on this slot.
                if (newTarget == null || !newTarget.activeInHierarchy)
                {
                    multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockingCurrentTarget = false;
                    ResetAimMultiTargetCursorUI();
                }
                else
                {
                    // If the current target vanished or went inactive, the lock in progress is
                    // cancelled, so the slot restarts on newTarget below.
                    if (multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].currentTarget == null
                        || !multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].currentTarget.activeInHierarchy)
                    {
                        multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockingCurrentTarget = false;
                    }

                    // Starting a lock binds the slot to its newly assigned target.
                    if (!multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockingCurrentTarget)
                    {
                        multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].currentTarget = newTarget;
                        multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockingCurrentTarget = true;
                    }

                    GameObject currentTarget = multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].currentTarget;
                    // The assignment changed during a lock, so the cursor resets and locking
                    // stops. The next pass starts over on the new target.
                    if (newTarget != currentTarget)
                    {
                        ResetAimMultiTargetCursorUI();
                        multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockingCurrentTarget = false;
                    }
                    else
                    {
                        if (!m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.gameObject.activeInHierarchy)
                        {
                            m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.gameObject.SetActive(true);
                        }

                        // Same screen-to-panel mapping and MoveTowards chase as in single mode, at
                        // this cursor's own speed (default 250).
                        Vector3 screenPos = Camera.main.WorldToScreenPoint(currentTarget.transform.position);
                        Vector2 desPos;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_AimSystemHUDInfo.UIPanel, screenPos, m_AimSystemHUDInfo.UICamera, out desPos);
                        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.anchoredPosition = Vector3.MoveTowards(m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.anchoredPosition,
                                                                                                                 desPos,
                                                                                                                 Time.deltaTime * m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursorSpeed);
                        // On arrival the slot becomes locked and currentIndex moves on, wrapping
                        // modulo the slot count. With four slots, locking slot 3 returns to slot
                        // 0.
                        if (m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.anchoredPosition == desPos)
                        {
                            multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockingCurrentTarget = false;
                            multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockedCurrentTarget = true;
                            ResetAimMultiTargetCursorUI();
                            multiTargetStateInfo.currentIndex++;
                            multiTargetStateInfo.currentIndex = multiTargetStateInfo.currentIndex % multiTargetStateInfo.targetStateInfoArray.Length;
                        }
                    }
                }
            }
            else
            {
                // A locked slot whose assignment changed loses its lock and is locked again later.
                // Otherwise currentIndex advances, so with every slot locked it visits one slot
                // per frame to check for changes.
                if (multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].currentTarget != multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].newTarget)
                {
                    multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockedCurrentTarget = false;
                    multiTargetStateInfo.targetStateInfoArray[multiTargetStateInfo.currentIndex].isLockingCurrentTarget = false;
                }
                else
                {
                    multiTargetStateInfo.currentIndex++;
                    multiTargetStateInfo.currentIndex = multiTargetStateInfo.currentIndex % multiTargetStateInfo.targetStateInfoArray.Length;
                }
            }
        }
    }

    private void ResetAimMultiTargetCursorUI()
    {
        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.sizeDelta = m_AimSystemHUDInfo.UnitUIItemSize;
        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.anchoredPosition = m_AimSystemHUDInfo.aimMultiTargetHUDInfo.AimCursorOriginalAnchoredPos;
        m_AimSystemHUDInfo.aimMultiTargetHUDInfo.aimCursor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recycles and forgets one object's marker if it has one. An object without a marker is
    /// ignored.
    /// </summary>
    private void ClearGameObjectCorrespondingUIItem(GameObject gameObject)
    {
        GameObject uiItem = null;
        if (m_AimSystemHUDInfo.AimSystemGameObject_UIItemDic.TryGetValue(gameObject, out uiItem))
        {
            m_AimSystemHUDInfo.AimSystemGameObject_UIItemDic.Remove(gameObject);
            uiItem.GetComponent<PoolItem>().Recycle();
        }
    }

    /// <summary>
    /// Works in two passes: markers of destroyed or inactive keys are recycled while enumerating,
    /// and their keys are removed afterwards, because removing from a Dictionary inside foreach
    /// throws.
    /// </summary>
    private void ClearInvalidTargetAndUIItemInDictionary()
    {
        foreach (var item in m_AimSystemHUDInfo.AimSystemGameObject_UIItemDic)
        {
            GameObject target = item.Key;
            GameObject uiItem = item.Value;
            // Unity's == reports destroyed objects as null, so this also catches objects destroyed
            // after their marker was created.
            if (target == null || !target.activeInHierarchy)
            {
                uiItem.GetComponent<PoolItem>().Recycle();
                m_AimSystemHUDInfo.ClearInvalidUIItemList.Add(target);
            }
        }

        for (int i = 0; i < m_AimSystemHUDInfo.ClearInvalidUIItemList.Count; i++)
        {
            GameObject go = m_AimSystemHUDInfo.ClearInvalidUIItemList[i];
            m_AimSystemHUDInfo.AimSystemGameObject_UIItemDic.Remove(go);
        }
        m_AimSystemHUDInfo.ClearInvalidUIItemList.Clear();
    }

    /// <summary>
    /// Places or updates the single marker for an object. The first sighting spawns and registers a
    /// pooled marker, later calls reuse it, and every call writes the Animator's flash flag.
    /// </summary>
    private void DrawGameObjectCorrespondingUIItemOnScreen(GameObject go
                                                         , string tgtType
                                                         , string tgtName
                                                         , Color tgtTypeColor
                                                         , AimSystemHUDInfo.UISpriteItem aimUISpriteItem
                                                         , bool flash)
    {
        Sprite sprite = aimUISpriteItem.sprite;
        Color spriteColor = aimUISpriteItem.color;

        Vector3 screenPos = Camera.main.WorldToScreenPoint(go.transform.position);
        Vector2 desPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_AimSystemHUDInfo.UIPanel, screenPos, m_AimSystemHUDInfo.UICamera, out desPos);

        GameObject UIItemOnAimSystem = null;
        if (!m_AimSystemHUDInfo.AimSystemGameObject_UIItemDic.TryGetValue(go, out UIItemOnAimSystem))
        {
            // New markers spawn at the panel position; UpdateUIItem then reparents and positions
            // them in panel space.
            UIItemOnAimSystem = m_AimSystemHUDInfo.UIItemPool.SpawnGameObjectPoolItem(m_AimSystemHUDInfo.UIPanel.position, Quaternion.identity);
            UpdateUIItem(sprite
                       , tgtType
                       , tgtName
                       , ref spriteColor
                       , ref tgtTypeColor
                       , ref desPos
                       , UIItemOnAimSystem);
            m_AimSystemHUDInfo.AimSystemGameObject_UIItemDic.Add(go, UIItemOnAimSystem);
        }
        else
        {
            UpdateUIItem(sprite
                       , tgtType
                       , tgtName
                       , ref spriteColor
                       , ref tgtTypeColor
                       , ref desPos
                       , UIItemOnAimSystem);
        }

        // The flag is written on every call, so a reused marker that was flashing stops when it is
        // no longer asked to flash.
        if (flash)
        {
            UIItemOnAimSystem.GetComponent<Animator>().SetBool("flash", true);
        }
        else
        {
            UIItemOnAimSystem.GetComponent<Animator>().SetBool("flash", false);
        }
    }

    /// <summary>
    /// Expects the marker prefab to carry a RectTransform and an Image, with the type label Text as
    /// child 0 and the name Text as child 1.
    /// </summary>
    private void UpdateUIItem(Sprite sprite
                            , string tgtType
                            , string tgtName
                            , ref Color spriteColor
                            , ref Color tgtTypeColor
                            , ref Vector2 pos
                            , GameObject UIItemOnAimSystem)
    {
        RectTransform rectTrans = UIItemOnAimSystem.GetComponent<RectTransform>();
        Image uiImage = UIItemOnAimSystem.GetComponent<Image>();
        // Parent, scale and centre anchors are reset on every update, so a marker fresh from the
        // pool is placed the same way as one already in use.
        UIItemOnAimSystem.transform.SetParent(m_AimSystemHUDInfo.UIPanel, false);
        rectTrans.localScale = Vector3.one;
        rectTrans.anchorMin = new Vector2(0.5f, 0.5f);
        rectTrans.anchorMax = new Vector2(0.5f, 0.5f);
        rectTrans.anchoredPosition = pos;
        rectTrans.sizeDelta = m_AimSystemHUDInfo.UnitUIItemSize;
        uiImage.sprite = sprite;
        uiImage.color = spriteColor;
        Text typeLabelText = UIItemOnAimSystem.transform.GetChild(0).GetComponent<Text>();
        typeLabelText.text = tgtType;
        typeLabelText.color = tgtTypeColor;
        UIItemOnAimSystem.transform.GetChild(1).GetComponent<Text>().text = tgtName;
    }

    /// <summary>
    /// Rebuilds a list of every tagged object other than this fighter that lies in the view cone
    /// and within sightViewDistance. Tagged objects outside that area lose their HUD marker.
    /// </summary>
    private void UpdateGameObjectList(List<GameObject> gameObjectList, string[] tagArray)
    {
        gameObjectList.Clear();
        for (int i = 0; i < tagArray.Length; i++)
        {
            // FindGameObjectsWithTag returns only active objects, so inactive ones never enter the
            // list.
            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(tagArray[i]);
            foreach (var go in gameObjects)
            {
                if (go != gameObject)
                {
                    if (Vector3.Angle(go.transform.position - aimSystemTransform.position, aimSystemTransform.forward) <= m_HalfFieldOfView
                        && Vector3.Distance(go.transform.position, aimSystemTransform.position) <= sightViewDistance)
                    {
                        gameObjectList.Add(go);
                    }
                    else
                    {
                        ClearGameObjectCorrespondingUIItem(go);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Comparison for List.Sort. It orders objects left to right by the x coordinate of their point
    /// in panel space.
    /// </summary>
    private int SortByAnchoredPos_X(GameObject gameObjectA, GameObject gameObjectB)
    {
        Vector2 screenPos1 = Camera.main.WorldToScreenPoint(gameObjectA.transform.position);
        Vector2 screenPos2 = Camera.main.WorldToScreenPoint(gameObjectB.transform.position);
        Vector2 desPos1;
        Vector2 desPos2;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_AimSystemHUDInfo.UIPanel, screenPos1, m_AimSystemHUDInfo.UICamera, out desPos1);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_AimSystemHUDInfo.UIPanel, screenPos2, m_AimSystemHUDInfo.UICamera, out desPos2);
        return desPos1.x.CompareTo(desPos2.x);
    }

    private void PlayTargetLockedSound(bool value)
    {
        targetLockedSound.enabled = value;
    }

    /// <summary>
    /// Horizontal distance, ignoring height: (0,0,0) to (3,10,4) gives 5.
    /// </summary>
    private float DistanceOnXZPlane(Vector3 position1, Vector3 position2)
    {
        float dx = position1.x - position2.x;
        float dz = position1.z - position2.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    private void CalculateFighterCurrentVelocity()
    {
        // Displacement since the last physics step divided by the step length. Moving 0.4 units in
        // a 0.02 s step gives 20 units per second.
        m_FighterCurrentVelocity = (transform.position - m_FighterPreviousFramePos) / Time.deltaTime;
        m_FighterPreviousFramePos = transform.position;
    }

    /// <summary>
    /// Clamps both stocks, gets the two missile pools, loads as many mounts as stock allows, and
    /// records the start position and the animation system.
    /// </summary>
    private void MissileSystemInitialize()
    {
        InitializeMissileStateInfoImages();

        if (generalMissileNum < 0)
        {
            generalMissileNum = 0;
        }
        m_GeneraMissileCurrentNum = generalMissileNum;

        if (specialMissileNum < 0)
        {
            specialMissileNum = 0;
        }
        m_SpecialMissileCurrentNum = specialMissileNum;

        m_GeneralMissilePool = PoolManager.GetInstance().GetPool_AutoCreate(generalMisslePrefab);
        m_SpecialMissilePool = PoolManager.GetInstance().GetPool_AutoCreate(specialMisslePrefab);

        // A finite stock smaller than the mount count loads only that many mounts, starting at
        // index 0. With 3 general missiles and 4 mounts, mount 3 stays empty and never reloads,
        // because its CanReload is false.
        int generalMissileCount = generalMissileInfoArray.Length;
        if (m_GeneraMissileCurrentNum < generalMissileInfoArray.Length && !generalMissileInfinite)
        {
            generalMissileCount = m_GeneraMissileCurrentNum;
        }

        for (int i = 0; i < generalMissileCount; i++)
        {
            LoadGeneralMissile(i);
        }

        // Special mounts follow the same rule. With the default 36 missiles and 4 mounts, all 4
        // are loaded.
        int specialMissileCount = specialMissileInfoArray.Length;
        if (m_SpecialMissileCurrentNum <= specialMissileInfoArray.Length && !specialMissileInfinite)
        {
            specialMissileCount = m_SpecialMissileCurrentNum;
        }
        for (int i = 0; i < specialMissileCount; i++)
        {
            LoadSpecialMissile(i);
        }

        m_FighterPreviousFramePos = transform.position;

        m_FighterAnimationSystem = GetComponentInChildren<FighterAnimationSystem>();
    }

    /// <summary>
    /// Reload pass over both mount arrays. An empty mount that is allowed to reload counts its
    /// timer down and shows progress. It loads on the first frame its timer is found no longer
    /// positive.
    /// </summary>
    private void MissileSystemUpdate()
    {
        for (int i = 0; i < generalMissileInfoArray.Length; i++)
        {
            MissileInfo missileInfo = generalMissileInfoArray[i];
            if (missileInfo.MissileGameObject == null && missileInfo.CanReload)
            {
                if (missileInfo.ReloadTimer > 0)
                {
                    missileInfo.ReloadTimer -= Time.deltaTime;
                    // The fill shows the elapsed fraction: a reload time of 6 with 4.5 s left
                    // gives 0.25.
                    float amount = (generalMissileReloadTime - missileInfo.ReloadTimer) / generalMissileReloadTime;
                    missileInfo.stateImage.fillAmount = amount;
                }
                else
                {
                    LoadGeneralMissile(i);
                }
            }
        }

        if (!generalMissileInfinite)
        {
            generalMissileNumText.text = m_GeneraMissileCurrentNum.ToString();
        }
        else
        {
            generalMissileNumText.text = "∞";
        }

        for (int i = 0; i < specialMissileInfoArray.Length; i++)
        {
            MissileInfo missileInfo = specialMissileInfoArray[i];
            if (missileInfo.MissileGameObject == null && missileInfo.CanReload)
            {
                if (missileInfo.ReloadTimer > 0)
                {
                    missileInfo.ReloadTimer -= Time.deltaTime;
                    float amount = (specialMissileReloadTime - missileInfo.ReloadTimer) / specialMissileReloadTime;
                    missileInfo.stateImage.fillAmount = amount;
                }
                else
                {
                    LoadSpecialMissile(i);
                }
            }
        }

        if (!specialMissileInfinite)
        {
            specialMissileNumText.text = m_SpecialMissileCurrentNum.ToString();
        }
        else
        {
            specialMissileNumText.text = "∞";
        }
    }

    /// <summary>
    /// Empties every mount's state image; loading then sets the loaded mounts back to full.
    /// </summary>
    private void InitializeMissileStateInfoImages()
    {
        for (int i = 0; i < generalMissileInfoArray.Length; i++)
        {
            generalMissileInfoArray[i].stateImage.fillAmount = 0;
        }

        for (int i = 0; i < specialMissileInfoArray.Length; i++)
        {
            specialMissileInfoArray[i].stateImage.fillAmount = 0;
        }
    }

    /// <summary>
    /// Immediate switch: toggles the aim mode, then shows the missile panel and enables the switch
    /// sound that match the new mode.
    /// </summary>
    public void SwitchMissileType()
    {
        SwitchAimMode();
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            ShowSpecialMissileInfoPanel(false);
            SwitchToUseSpecialMissile(false);
        }
        else
        {
            ShowSpecialMissileInfoPanel(true);
            SwitchToUseSpecialMissile(true);
        }
    }

    private void ShowSpecialMissileInfoPanel(bool value)
    {
        if (value)
        {
            generalMissileUIPanel.SetActive(false);
            specialMissileUIPanel.SetActive(true);
        }
        else
        {
            generalMissileUIPanel.SetActive(true);
            specialMissileUIPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Fires from the active mode: one general missile in single mode, every special mount in multi
    /// mode.
    /// </summary>
    public void LaunchMissile()
    {
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            LaunchGeneralMissile();
        }
        else
        {
            LaunchSpecialMissile();
        }
    }

    private bool IfGeneralMissileHasBeenLoaded(int generalMissileIndex)
    {
        if (generalMissileInfoArray[generalMissileIndex].MissileGameObject != null)
        {
            return true;
        }
        return false;
    }

    private bool IfSpecialMissileHasBeenLoaded(int specialMissileIndex)
    {
        if (specialMissileInfoArray[specialMissileIndex].MissileGameObject != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spawns a pooled missile at the mount's position and rotation, passes it this fighter and the
    /// mount through Missile.Load, and marks the mount full with no pending reload.
    /// </summary>
    private void LoadGeneralMissile(int generalMissileIndex)
    {
        Transform mountPoint = generalMissileInfoArray[generalMissileIndex].mountPoint;
        generalMissileInfoArray[generalMissileIndex].MissileGameObject = m_GeneralMissilePool.SpawnGameObjectPoolItem(mountPoint.position, mountPoint.rotation);
        generalMissileInfoArray[generalMissileIndex].MissileGameObject.GetComponent<Missile>().Load(gameObject, mountPoint);
        generalMissileInfoArray[generalMissileIndex].ReloadTimer = 0;
        generalMissileInfoArray[generalMissileIndex].stateImage.fillAmount = 1;
    }

    private void LoadSpecialMissile(int specialMissileIndex)
    {
        Transform mountPoint = specialMissileInfoArray[specialMissileIndex].mountPoint;
        specialMissileInfoArray[specialMissileIndex].MissileGameObject = m_SpecialMissilePool.SpawnGameObjectPoolItem(mountPoint.position, mountPoint.rotation);
        specialMissileInfoArray[specialMissileIndex].MissileGameObject.GetComponent<Missile>().Load(gameObject, mountPoint);
        specialMissileInfoArray[specialMissileIndex].ReloadTimer = 0;
        specialMissileInfoArray[specialMissileIndex].stateImage.fillAmount = 1;
    }

    /// <summary>
    /// Fires the missile on one mount with the fighter's velocity and the given target, which may
    /// be null. An empty mount is ignored.
    /// </summary>
    private void LaunchGeneralMissile(int generalMissileIndex, GameObject target)
    {
        GameObject generalMissile = generalMissileInfoArray[generalMissileIndex].MissileGameObject;
        if (generalMissile == null)
        {
            return;
        }

        generalMissile.GetComponent<Missile>().Launch(m_FighterCurrentVelocity, target);
        generalMissileInfoArray[generalMissileIndex].MissileGameObject = null;
        generalMissileInfoArray[generalMissileIndex].ReloadTimer = generalMissileReloadTime;
        generalMissileInfoArray[generalMissileIndex].stateImage.fillAmount = 0;
        // Reload permission is decided before the count drops. With 4 mounts, launching when 5
        // remain allows a reload (5 - 4 > 0) and leaves 4, all of them on mounts, so later
        // launches leave their mounts empty.
        generalMissileInfoArray[generalMissileIndex].CanReload = (m_GeneraMissileCurrentNum - generalMissileInfoArray.Length) > 0 || generalMissileInfinite;
        m_GeneraMissileCurrentNum--;
    }

    private void LaunchSpecialMissile(int specialMissileIndex, GameObject target)
    {
        GameObject specialMissle = specialMissileInfoArray[specialMissileIndex].MissileGameObject;
        if (specialMissle == null)
        {
            return;
        }

        specialMissle.GetComponent<Missile>().Launch(m_FighterCurrentVelocity, target);
        specialMissileInfoArray[specialMissileIndex].MissileGameObject = null;
        specialMissileInfoArray[specialMissileIndex].stateImage.fillAmount = 0;
        specialMissileInfoArray[specialMissileIndex].ReloadTimer = specialMissileReloadTime;
        specialMissileInfoArray[specialMissileIndex].CanReload = (m_SpecialMissileCurrentNum - specialMissileInfoArray.Length) > 0 || specialMissileInfinite;
        m_SpecialMissileCurrentNum--;
    }


    /// <summary>
    /// Fires only the mount at m_GeneralMissileIndex. If that mount is still reloading, nothing
    /// fires and the index stays put, even if other mounts are loaded.
    /// </summary>
    private void LaunchGeneralMissile()
    {
        if (generalMissileInfoArray.Length == 0)
        {
            return;
        }
        if (IfGeneralMissileHasBeenLoaded(m_GeneralMissileIndex))
        {
            // The target is passed only when the single-mode lock has completed; otherwise the
            // missile gets null.
            if (singleTargetStateInfo.isTargetLocked)
            {
                GameObject currentTarget = singleTargetStateInfo.target;
                LaunchGeneralMissile(m_GeneralMissileIndex, currentTarget);
            }
            else
            {
                LaunchGeneralMissile(m_GeneralMissileIndex, null);
            }
            m_GeneralMissileIndex++;
            m_GeneralMissileIndex %= generalMissileInfoArray.Length;
        }
    }

    /// <summary>
    /// Fires every special mount at once. Mount i uses slot i's target when that slot's locked flag
    /// is set, and null otherwise. Empty mounts are skipped inside the overload.
    /// </summary>
    private void LaunchSpecialMissile()
    {
        for (int i = 0; i < multiTargetStateInfo.targetStateInfoArray.Length; i++)
        {
            if (multiTargetStateInfo.targetStateInfoArray[i].isLockedCurrentTarget)
            {
                GameObject currentTarget = multiTargetStateInfo.targetStateInfoArray[i].currentTarget;
                LaunchSpecialMissile(i, currentTarget);
            }
            else
            {
                LaunchSpecialMissile(i, null);
            }
        }
    }

    /// <summary>
    /// Plays the door animation for the mode being left: it opens the special missile door when
    /// leaving single mode and closes it otherwise. AimMode is not changed here;
    /// SwitchMissileType_AnimationEvent changes it.
    /// </summary>
    public void SwitchMissileType_Animation()
    {
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            m_FighterAnimationSystem.OpenSpecialMissileDoor();
        }
        else
        {
            m_FighterAnimationSystem.CloseSpecialMissileDoor();
        }
    }

    /// <summary>
    /// Sets the mode explicitly instead of toggling it: 0 selects single-target and any other value
    /// selects multi-target, after both lock states are cleared.
    /// </summary>
    public void SwitchMissileType_AnimationEvent(int missileType)
    {
        UnlockSingleTarget();
        UnLockMultiTarget();
        if (missileType == 0)
        {
            CurrentAimMode = AimMode.SingleTarget;
            ShowAimMultiTargetUIPanel(false);
            ShowSpecialMissileInfoPanel(false);       
            SwitchToUseSpecialMissile(false);
        }
        else
        {
            CurrentAimMode = AimMode.MultiTarget;
            ShowAimMultiTargetUIPanel(true);
            ShowSpecialMissileInfoPanel(true);
            SwitchToUseSpecialMissile(true);
        }
    }

    public void LaunchMissile_Animation()
    {
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            LaunchGeneralMissile_Animation();
        }
        else
        {
            LaunchSpecialMissile_Animation();
        }
    }

    /// <summary>
    /// Only asks the animation system to play the launch for the current mount. The missile itself
    /// is fired by LaunchGeneralMissileAnimationEvent with a mount index.
    /// </summary>
    public void LaunchGeneralMissile_Animation()
    {
        if (generalMissileInfoArray.Length == 0)
        {
            return;
        }
        if (IfGeneralMissileHasBeenLoaded(m_GeneralMissileIndex))
        {
            //一次只发射1个
            if (!m_FighterAnimationSystem.GetLaunchGeneralMissile_State(m_GeneralMissileIndex))
            {
                m_FighterAnimationSystem.LaunchGeneralMissile_Animation(m_GeneralMissileIndex);
                m_GeneralMissileIndex++;
                m_GeneralMissileIndex %= generalMissileInfoArray.Length;
            }
        }
    }

    /// <summary>
    /// Fires the given mount, which can differ from m_GeneralMissileIndex because that index
    /// advanced when the animation started. The target is read at this moment, not when the
    /// animation began.
    /// </summary>
    public void LaunchGeneralMissileAnimationEvent(int generalMissileIndex)
    {
        if (singleTargetStateInfo.isTargetLocked)
        {
            GameObject currentTarget = singleTargetStateInfo.target;
            LaunchGeneralMissile(generalMissileIndex, currentTarget);
        }
        else
        {
            LaunchGeneralMissile(generalMissileIndex, null);
        }
    }

    private void LaunchSpecialMissile_Animation()
    {
        // Fires nothing unless the animation system reports the special missile door state as
        // true.
        if (!m_FighterAnimationSystem.GetSpecialMissileDoor_State())
        {
            return;
        }

        for (int i = 0; i < multiTargetStateInfo.targetStateInfoArray.Length; i++)
        {
            if (multiTargetStateInfo.targetStateInfoArray[i].isLockedCurrentTarget)
            {
                GameObject currentTarget = multiTargetStateInfo.targetStateInfoArray[i].currentTarget;
                LaunchSpecialMissile(i, currentTarget);
            }
            else
            {
                LaunchSpecialMissile(i, null);
            }
        }
    }

    /// <summary>
    /// Sets a radar marker's flash flag. In single mode it flashes for the selected target whether
    /// or not that target is locked; in multi mode it flashes for any object locked in a slot.
    /// </summary>
    public void RadarSystemUIItemAnimationEvent(GameObject unitGameObject, GameObject uiGameObject)
    {
        if (CurrentAimMode == AimMode.SingleTarget)
        {
            if (unitGameObject == singleTargetStateInfo.target)
            {
                uiGameObject.GetComponent<Animator>().SetBool("flash", true);
            }
            else
            {
                uiGameObject.GetComponent<Animator>().SetBool("flash", false);
            }
        }
        else
        {
            if (IsMultiTargetStateArrayContains(unitGameObject))
            {
                uiGameObject.GetComponent<Animator>().SetBool("flash", true);
            }
            else
            {
                uiGameObject.GetComponent<Animator>().SetBool("flash", false);
            }
        }
    }

    /// <summary>
    /// Single-mode selection state: the target chosen from the sight list at currentTargetIndex,
    /// plus flags for selected, in attack range, and locked once the cursor arrived.
    /// </summary>
    public class SingleTargetStateInfo
    {
        public int currentTargetIndex;
        public GameObject target;
        public bool isSelectTarget;
        public bool isTargetInAttackRange;
        public bool isTargetLocked;
    }

    /// <summary>
    /// Multi-mode state: one TargetStateInfo per special mount, the slot currently being locked,
    /// the start offset into the attack list, and whether the slots were left empty.
    /// </summary>
    public class MultiTargetStateInfo
    {
        public TargetStateInfo[] targetStateInfoArray;
        public int currentIndex;
        public int selectTargetStartIndex;
        public bool isAllNewTargetNull;

        public MultiTargetStateInfo(int totalTargetNum)
        {
            targetStateInfoArray = new TargetStateInfo[totalTargetNum];
            for (int i = 0; i < targetStateInfoArray.Length; i++)
            {
                targetStateInfoArray[i] = new TargetStateInfo();
            }
            currentIndex = 0;
            selectTargetStartIndex = 0;
            isAllNewTargetNull = true;
        }

        /// <summary>
        /// Counts the slots for which IsLocked holds; the result drives the lock sound and the
        /// indicator colours.
        /// </summary>
        public int LockedTargetNum()
        {
            int num = 0;
            for (int i = 0; i < targetStateInfoArray.Length; i++)
            {
                if (targetStateInfoArray[i].IsLocked())
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// newTarget is the assignment from the latest aim pass, and currentTarget is the one being
        /// locked or already locked. They differ while an assignment change is being resynced.
        /// </summary>
        public class TargetStateInfo
        {
            public GameObject newTarget;
            public GameObject currentTarget;
            public bool isLockingCurrentTarget;
            public bool isLockedCurrentTarget;

            public TargetStateInfo()
            {
                currentTarget = null;
                newTarget = null;
                isLockingCurrentTarget = false;
                isLockedCurrentTarget = false;
            }

            /// <summary>
            /// Locked means a finished lock on a non-null target that is still the slot's
            /// assignment.
            /// </summary>
            public bool IsLocked()
            {
                if (newTarget != null
                && currentTarget == newTarget
                && !isLockingCurrentTarget
                && isLockedCurrentTarget)
                {
                    return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// HUD configuration set in the Inspector. Unity does not serialize the auto-properties, so
    /// those are runtime-only and are filled in AimSystemInitialize.
    /// </summary>
    [System.Serializable]
    public class AimSystemHUDInfo
    {
        public Camera UICamera;
        public RectTransform UIPanel;
        public PoolItem UIItemPrefab;

        public UISpriteItem targetUISpriteItem;
        public Color targetUILabelColor;
        public string targetUILabelName = "TGT";

        public UISpriteItem allyUISpriteItem;
        public Color allyUILabelColor;
        public string allyUILabelName = "Ally";

        public AimSingleTargetHUDInfo aimSingleTargetHUDInfo;
        public AimMultiTargetHUDInfo aimMultiTargetHUDInfo;

        public Vector2 UnitUIItemSize { get; set; }
        public Pool UIItemPool { get; set; }
        public Dictionary<GameObject, GameObject> AimSystemGameObject_UIItemDic { get; set; }
        public List<GameObject> ClearInvalidUIItemList { get; set; }
        /// <summary>
        /// Fraction of the panel diagonal used as the size of markers and cursors.
        /// </summary>
        public float unitUIItemSizeScale = 0.03f;

        [System.Serializable]
        public class UISpriteItem
        {
            public Sprite sprite;
            public Color color;
        }

        [System.Serializable]
        public class AimSingleTargetHUDInfo
        {
            public RectTransform aimSingleTargetPanel;
            public RectTransform aimCursor;
            public UISpriteItem targetLockedUISpriteItem;
            /// <summary>
            /// Stores the cursor's starting anchored position, widened to a Vector3 with z of 0,
            /// for resets.
            /// </summary>
            public Vector3 AimCursorOriginalAnchoredPos { get; set; }
            public float aimCursorSpeed = 200f;
        }

        [System.Serializable]
        public class AimMultiTargetHUDInfo
        {
            public RectTransform aimMultiTargetPanel;
            public RectTransform aimCursor;
            public UISpriteItem targetLockedUISpriteItem;

            public RectTransform missileAimUIPanel;
            public GameObject missileAimUI;
            public Color missileAimUIItemUnLockedColor;
            public Color missileAimUIItemLockedColor;
            public Vector3 AimCursorOriginalAnchoredPos { get; set; }
            public Image[] MissileAimUIImageArray { get; set; }
            public float aimCursorSpeed = 250f;
        }
    }

    /// <summary>
    /// Per-mount state. MissileGameObject is non-null while a missile sits on the mount, and
    /// ReloadTimer counts down after a launch. CanReload stays false until a launch allows it, so a
    /// mount left empty at start never reloads.
    /// </summary>
    [System.Serializable]
    public class MissileInfo
    {
        public Transform mountPoint;
        public Image stateImage;
        public GameObject MissileGameObject { get; set; }
        public float ReloadTimer { get; set; }
        public bool CanReload { get; set; }
    }

    public enum AimMode
    {
        SingleTarget,
        MultiTarget
    }
}
