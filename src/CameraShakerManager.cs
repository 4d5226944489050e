using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the camera. Each frame the live shakes move the camera from its resting local position
/// by their summed offset, scaled by positionInfluence, and turn it by rotationInfluence.
/// GetInstance returns whichever instance ran Awake last.
/// </summary>
public class CameraShakerManager : MonoBehaviour
{
    public Vector3 positionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
    public Vector3 rotationInfluence = Vector3.one;

    private static CameraShakerManager ms_Instance;

    private List<CameraShakeInstance> m_ShakeInstanceList = new List<CameraShakeInstance>();
    private Vector3 m_RestLocalPosition;
    private Vector3 m_RestLocalEulerAngles;

    public static CameraShakerManager GetInstance()
    {
        return ms_Instance;
    }

    private void Awake()
    {
        ms_Instance = this;
        m_RestLocalPosition = transform.localPosition;
        m_RestLocalEulerAngles = transform.localEulerAngles;
    }

    /// <summary>
    /// A shake that fades in and then lasts.
    /// </summary>
    public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
    {
        CameraShakeInstance shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, 0f, true);
        m_ShakeInstanceList.Add(shake);
        return shake;
    }

    /// <summary>
    /// A shake that fades in, fades out and ends.
    /// </summary>
    public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
    {
        CameraShakeInstance shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime, false);
        m_ShakeInstanceList.Add(shake);
        return shake;
    }

    private void Update()
    {
        Vector3 offset = Vector3.zero;
        for (int i = m_ShakeInstanceList.Count - 1; i >= 0; i--)
        {
            offset += m_ShakeInstanceList[i].UpdateShake(Time.deltaTime);
            if (m_ShakeInstanceList[i].IsEnded)
            {
                m_ShakeInstanceList.RemoveAt(i);
            }
        }
        transform.localPosition = m_RestLocalPosition + Vector3.Scale(offset, positionInfluence);
        transform.localEulerAngles = m_RestLocalEulerAngles + Vector3.Scale(offset, rotationInfluence);
    }
}
