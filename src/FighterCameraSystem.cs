/*
 * Moves and turns a camera rig to follow the fighter from one of two or three viewpoints, and
 * drives a camera shake from how far the chase camera has slid toward its acceleration offset.
 * Throttle and brake values arrive through CameraMoveUpdateInterface. Each physics step,
 * UpdatePosition eases the camera parent's local position toward one of three targets fixed in
 * Start, then UpdateRotation smooths the rig's rotation. Update then retunes the running shake
 * from that eased position, so Start must have captured the original and target positions first.
 * ChangeViewInterface only changes the view index that both update methods read, and cockpit state
 * goes out through IsInCockpitViewEvent.
 */
using UnityEngine;
using System;

public class FighterCameraSystem : MonoBehaviour
{
    public Transform cameraRig;
    public Transform camera_Parent;
    public float localZOffsetWhenAccelerate = 6.5f;
    public float localZOffsetWhenDecelerate = 3.5f;

    public float moveSpeed = 5f;
    public float turnSpeed = 10f;
    public float rollSpeed = 10f;

    public float shake_MaxMagnitude = 0.5f;
    public float shake_MinMagnitude = 0.3f;
    public float shake_MinRoughness = 1.5f;
    public float shake_MaxRoughness = 10f;
    public float shake_FadeOutTime = 1f;
    public float shake_Collision_Magnitude = 20f;
    public float shake_Collision_Roughness = 5f;
    public float shake_Collision_FadeOutTime = 1f;

    public Transform bodyPoint;
    public Transform cockpitPoint;
    public bool additional;
    public Transform additionalPoint;

    /// <summary>
    /// Selected viewpoint: 0 is the body point. With additional set, 1 is the additional point and
    /// 2 the cockpit; otherwise 1 is the cockpit.
    /// </summary>
    private int m_CurrentPointIndex;

    public event Action<bool> IsInCockpitViewEvent;

    //这个点当玩家加速时用来计算localpos;
    private Vector3 m_CameraParentTargetLocalPosWhenFighterAccelerate;

    //这个点当玩家减速时用来计算localpos;
    private Vector3 m_CameraParentTargetLocalPosWhenFighterDecelerate;

    //初始时摄像机父物体localpos;
    private Vector3 m_CameraParentOriginalLocalPos;

    //当前摄像机父物体CameraParentlocalPos；
    private Vector3 m_CameraParentCurrentLocalPosition;


    private Quaternion m_CameraRigFollowBodyPointRotation;
    private Vector3 m_RollUp;

    private float m_Throttle;
    private float m_Brake;

    CameraShakeInstance m_ShakeInstance;
    public float shake_FadeInTime;
    public bool openShakeEffect;
    public float shake_Collision_FadeInTime;
    void Start()
    {
        m_CurrentPointIndex = 0;

        m_CameraParentOriginalLocalPos = camera_Parent.localPosition;
        m_CameraParentCurrentLocalPosition = camera_Parent.localPosition;

        // Both targets differ from the starting local position only in z: acceleration pulls the
        // camera back by localZOffsetWhenAccelerate and braking pushes it forward by
        // localZOffsetWhenDecelerate. With the defaults and a start z of -10, they are -16.5 and
        // -6.5.
        m_CameraParentTargetLocalPosWhenFighterAccelerate = new Vector3(camera_Parent.localPosition.x, camera_Parent.localPosition.y, camera_Parent.localPosition.z - localZOffsetWhenAccelerate);
        m_CameraParentTargetLocalPosWhenFighterDecelerate = new Vector3(camera_Parent.localPosition.x, camera_Parent.localPosition.y, camera_Parent.localPosition.z + localZOffsetWhenDecelerate);

        if (openShakeEffect)
        {
            // One long-running shake starts at minimum strength and is kept in m_ShakeInstance, so
            // later frames retune it instead of starting new shakes.
            m_ShakeInstance = CameraShakerManager.GetInstance().StartShake(shake_MinMagnitude, shake_MinRoughness, shake_FadeInTime);
            CaculateCurrentShakeEffectScale();
        }
    }

    void CaculateCurrentShakeEffectScale()
    {
        var totalDistance = Vector3.Distance(m_CameraParentOriginalLocalPos, m_CameraParentTargetLocalPosWhenFighterAccelerate);
        var currentDistance = Vector3.Distance(m_CameraParentCurrentLocalPosition, m_CameraParentTargetLocalPosWhenFighterAccelerate);

        // alpha is 0 at the original position and 1 at the acceleration target, and anything at
        // least the full distance away, such as the brake target, clamps to 0. With the defaults,
        // halfway back (3.25 of 6.5) gives alpha 0.5, roughness 1.5 + 8.5 × 0.5 = 5.75 and
        // magnitude 0.5 − 0.2 × 0.5 = 0.4, so roughness rises while magnitude falls.
        float alpha = 1 - Mathf.Clamp01(currentDistance / totalDistance);


        float roughnessDeltaValue = shake_MaxRoughness - shake_MinRoughness;
        float currentRoughness = shake_MinRoughness + roughnessDeltaValue * alpha;
        m_ShakeInstance.Roughness = currentRoughness;

        float magnitudeValue = shake_MaxMagnitude - shake_MinMagnitude;
        float currentMagnitude = shake_MaxMagnitude - magnitudeValue * alpha;
        m_ShakeInstance.Magnitude = currentMagnitude;
    }

    void FixedUpdate()
    {
        // Position runs before rotation each step. Inside FixedUpdate, Unity's Time.deltaTime is
        // the fixed step, so the Lerp and Slerp factors below apply per physics step.
        UpdatePosition();
        UpdateRotation();
    }

    void Update()
    {
        if (openShakeEffect)
        {
            CaculateCurrentShakeEffectScale();
        }
    }

    /// <summary>
    /// Called through Throttle_Brake_Event, and UpdatePosition only tests each value for being
    /// greater than zero.
    /// </summary>
    public void CameraMoveUpdateInterface(float throttle, float brake)
    {
        m_Throttle = throttle;
        m_Brake = brake;
    }

    public void ChangeViewInterface()
    {
        if (additional)
        {
            m_CurrentPointIndex++;
            m_CurrentPointIndex %= 3;
            return;
        }
        // Without the extra view, the index toggles between body and cockpit. An index left at 2
        // after additional is cleared falls into the cockpit branches below.
        m_CurrentPointIndex++;
        m_CurrentPointIndex %= 2;
    }
    public void CollisionInterace()
    {
        CameraShakerManager.GetInstance().ShakeOnce(
            shake_Collision_Magnitude,
            shake_Collision_Roughness,
            shake_Collision_FadeInTime,
            shake_Collision_FadeOutTime);
    }
    private void UpdatePosition()
    {
        // Brake wins over throttle when both are positive. Each step covers a fixed fraction of
        // the remaining gap, for example 0.02 × 5 = 0.1, so 10 percent. The offset keeps easing
        // even while another view is shown.
        if (m_Brake > 0)
        {
            m_CameraParentCurrentLocalPosition = Vector3.Lerp(m_CameraParentCurrentLocalPosition, m_CameraParentTargetLocalPosWhenFighterDecelerate, Time.deltaTime * moveSpeed);
        }
        else if (m_Throttle > 0)
        {
            m_CameraParentCurrentLocalPosition = Vector3.Lerp(m_CameraParentCurrentLocalPosition, m_CameraParentTargetLocalPosWhenFighterAccelerate, Time.deltaTime * moveSpeed);
        }
        else
        {
            m_CameraParentCurrentLocalPosition = Vector3.Lerp(m_CameraParentCurrentLocalPosition, m_CameraParentOriginalLocalPos, Time.deltaTime * moveSpeed);
        }
        bool isInCockpit = false;
        if (additional)
        {
            if (m_CurrentPointIndex == 0)
            {
                cameraRig.position = bodyPoint.position;
                camera_Parent.localPosition = m_CameraParentCurrentLocalPosition;
                isInCockpit = false;
            }
            else if (m_CurrentPointIndex == 1)
            {
                cameraRig.position = additionalPoint.position;
                camera_Parent.localPosition = Vector3.zero;
                isInCockpit = false;
            }
            else
            {
                cameraRig.position = cockpitPoint.position;
                camera_Parent.localPosition = Vector3.zero;
                isInCockpit = true;
            }
        }
        else if (m_CurrentPointIndex == 0)
        {
            cameraRig.position = bodyPoint.position;
            camera_Parent.localPosition = m_CameraParentCurrentLocalPosition;
            isInCockpit = false;
        }
        else
        {
            cameraRig.position = cockpitPoint.position;
            camera_Parent.localPosition = Vector3.zero;
            isInCockpit = true;
        }
        // Raised every physics step, not only when the view changes.
        SafeEvent.Invoke(IsInCockpitViewEvent, isInCockpit);
    }
    private void UpdateRotation()
    {
        // The up vector and the follow rotation are smoothed every step in every view, so
        // switching back to the body view resumes from a rotation already tracking the fighter.
        m_RollUp = Vector3.Slerp(m_RollUp, bodyPoint.up, rollSpeed * Time.deltaTime);
        var targetRotation = Quaternion.LookRotation(bodyPoint.forward, m_RollUp);
        m_CameraRigFollowBodyPointRotation = Quaternion.Slerp(m_CameraRigFollowBodyPointRotation, targetRotation, turnSpeed * Time.deltaTime);
        if (additional)
        {
            if (m_CurrentPointIndex == 0)
            {
                cameraRig.rotation = m_CameraRigFollowBodyPointRotation;
            }
            else if (m_CurrentPointIndex == 1)
            {
                cameraRig.rotation = additionalPoint.rotation;
            }
            else
            {
                cameraRig.rotation = cockpitPoint.rotation;
            }
        }
        else if (m_CurrentPointIndex == 0)
        {
            cameraRig.rotation = m_CameraRigFollowBodyPointRotation;
        }
        else
        {
            cameraRig.rotation = cockpitPoint.rotation;
        }
    }
}
