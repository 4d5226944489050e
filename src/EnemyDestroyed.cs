/*
 * Shows a panel for maxShowTime seconds, with an optional 2D sound, after ShowUI is called. ShowUI
 * only sets a flag that the next Update consumes, so a call while the panel is up restarts the
 * timer but replays the sound only if it has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyDestroyed : MonoBehaviour
{
    public RectTransform UIPanel; //UI
    private float m_MaxShowTimer; //开始显示的时刻

    public float maxShowTime = 3; //显示时长

    public AudioClip soundEffect; //音效
    private AudioSource m_AudioSource;

    private bool m_ShowLock;

    private void Awake()
    {
        m_ShowLock = false;
        // Hiding the panel and building the source here makes both ready before the first ShowUI.
        UIPanel.gameObject.SetActive(false);
        //这种UI面板每个都需要自己的音频源
        if (soundEffect != null)
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
            m_AudioSource.clip = soundEffect;
            m_AudioSource.playOnAwake = false;
            m_AudioSource.loop = false;
            m_AudioSource.spatialBlend = 0;
            m_AudioSource.dopplerLevel = 0;
        }
    }

    private void Update()
    {
        //显示UI
        if (m_ShowLock)
        {
            UIPanel.gameObject.SetActive(true);
            if (m_AudioSource != null && !m_AudioSource.isPlaying)
            {
                m_AudioSource.Play();
            }

            m_ShowLock = false;
            m_MaxShowTimer = Time.time;
        }

        //隐藏UI
        //判断该UI还处于显示中
        if (!m_ShowLock && UIPanel.gameObject.activeInHierarchy)
        {
            //超过显示时长
            if (Time.time - m_MaxShowTimer >= maxShowTime)
            {
                UIPanel.gameObject.SetActive(false);
            }
        }
    }

    //提供接口给AI函数引用
    public void ShowUI()
    {
        m_ShowLock = true;
    }
}
