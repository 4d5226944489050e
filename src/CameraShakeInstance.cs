using UnityEngine;

/// <summary>
/// One shake. Magnitude is its size and Roughness its speed; both may change while it runs. It
/// fades in, then either lasts (StartShake) or fades out and ends (ShakeOnce).
/// </summary>
public class CameraShakeInstance
{
    public float Magnitude { get; set; }
    public float Roughness { get; set; }

    private float m_FadeInTime;
    private float m_FadeOutTime;
    private bool m_Sustain;
    private float m_Fade;
    private bool m_FadingOut;
    private float m_Tick;

    public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime, bool sustain)
    {
        Magnitude = magnitude;
        Roughness = roughness;
        m_FadeInTime = fadeInTime;
        m_FadeOutTime = fadeOutTime;
        m_Sustain = sustain;
        // Each shake starts at its own point of the wave, so two shakes do not move in step.
        m_Tick = Random.Range(-100f, 100f);
    }

    public bool IsEnded
    {
        get { return m_FadingOut && m_Fade <= 0f; }
    }

    /// <summary>
    /// Advances the shake by deltaTime and returns its offset for this frame.
    /// </summary>
    public Vector3 UpdateShake(float deltaTime)
    {
        if (!m_FadingOut)
        {
            m_Fade = m_FadeInTime > 0f ? Mathf.MoveTowards(m_Fade, 1f, deltaTime / m_FadeInTime) : 1f;
            if (m_Fade >= 1f && !m_Sustain)
            {
                m_FadingOut = true;
            }
        }
        else
        {
            m_Fade = m_FadeOutTime > 0f ? Mathf.MoveTowards(m_Fade, 0f, deltaTime / m_FadeOutTime) : 0f;
        }

        m_Tick += deltaTime * Roughness;
        Vector3 wave = new Vector3(Mathf.Sin(m_Tick * 1.7f), Mathf.Sin(m_Tick * 2.3f + 1f), Mathf.Sin(m_Tick * 1.1f + 2f));
        return wave * Magnitude * m_Fade;
    }
}
