/*
 * Watches whether the fighter has left a rectangular battle area and runs an on-screen countdown
 * until stayTimeOutEvent fires. Each frame, Update asks DetectIfOutOfValidBattleArea for the
 * fighter's state. It starts a timer on the first frame outside, flashes the alert and shows the
 * countdown while time remains, and invokes the event once on timeout. Re-entering the area clears
 * both locks, so the next exit starts a fresh countdown and can fire again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FighterDetectValidBattleArea : MonoBehaviour
{
    public EnvironmentAreaSettings environmentAreaSettings;
    public RectTransform alertPanel;
    public RectTransform countDownPanel;
    public float alertFlashInterval = 0.5f;
    public Text stayTimeCountdownText;
    public float maxStayTime = 5;
    private float m_AlertPanelFlashTimer;
    private bool m_AlertPanelInitTimerLock;
    public UnityEvent stayTimeOutEvent;

    private bool m_IsOutOfValidBattleArea;
    private float m_OutOfValidBattleAreaTimer;
    private bool m_OutOfValidBattleAreaTimerInitLock;
    private float m_OutOfValidBattleAreaCurrentDuration;
    private bool m_OutOfValidBattleAreaEventLock;
    void Update()
    {
        DetectIfOutOfValidBattleArea();
        if (m_IsOutOfValidBattleArea)
        {
            if (!m_OutOfValidBattleAreaTimerInitLock)
            {
                m_OutOfValidBattleAreaTimer = Time.time;
                m_OutOfValidBattleAreaTimerInitLock = true;
            }
            m_OutOfValidBattleAreaCurrentDuration = Time.time - m_OutOfValidBattleAreaTimer;
            if (m_OutOfValidBattleAreaCurrentDuration >= maxStayTime)
            {
                if (!m_OutOfValidBattleAreaEventLock)
                {
                    // The lock is set before Invoke, so the event fires once per exit even though
                    // this branch runs every frame after the timeout.
                    m_OutOfValidBattleAreaEventLock = true;
                    stayTimeOutEvent.Invoke();
                    FlashAlertPanel(false);
                    ShowCountDownPanel(false);
                }
            }
            else
            {
                FlashAlertPanel(true);
                ShowCountDownPanel(true);
            }
        }
        else
        {
            FlashAlertPanel(false);
            ShowCountDownPanel(false);
            m_OutOfValidBattleAreaTimerInitLock = false;
            m_OutOfValidBattleAreaEventLock = false;
        }
    }

    void DetectIfOutOfValidBattleArea()
    {
        // The area is an axis-aligned rectangle centred on the settings object's world position,
        // with width along x and length along z; height and the object's rotation are ignored.
        // With a width of 1000, the fighter is out once the absolute x offset exceeds 500.
        Vector3 xz = transform.position - environmentAreaSettings.gameObject.transform.position;
        float detX = Mathf.Abs(xz.x);
        float detZ = Mathf.Abs(xz.z);
        if (detX > environmentAreaSettings.validBattleAreaWidth / 2 || detZ > environmentAreaSettings.validBattleAreaLength / 2)
        {
            m_IsOutOfValidBattleArea = true;
        }
        else
        {
            m_IsOutOfValidBattleArea = false;
        }
    }
    void FlashAlertPanel(bool show)
    {
        if (show)
        {
            float countDown = maxStayTime - m_OutOfValidBattleAreaCurrentDuration;
            // The countdown is clamped to 0 through maxStayTime and then truncated to whole
            // seconds. With maxStayTime 5 and 1.3 s outside, 3.7 shows as "3 s".
            countDown = (int)Mathf.Clamp(countDown, 0, maxStayTime);
            if (!m_AlertPanelInitTimerLock)
            {
                m_AlertPanelFlashTimer = Time.time;
                alertPanel.gameObject.SetActive(true);
                stayTimeCountdownText.text = string.Format("{0} s", countDown.ToString());
                m_AlertPanelInitTimerLock = true;
            }
            // After the panel first appears, it toggles every alertFlashInterval seconds, and the
            // text is refreshed only while the panel is visible.
            if (Time.time - m_AlertPanelFlashTimer >= alertFlashInterval)
            {
                m_AlertPanelFlashTimer = Time.time;
                alertPanel.gameObject.SetActive(!alertPanel.gameObject.activeInHierarchy);
            }
            if (alertPanel.gameObject.activeInHierarchy)
            {
                stayTimeCountdownText.text = string.Format("{0} s", countDown.ToString());
            }
        }
        else
        {
            alertPanel.gameObject.SetActive(false);
            // Clearing the lock makes the next flash start with the panel visible.
            m_AlertPanelInitTimerLock = false;
        }
    }
    void ShowCountDownPanel(bool show)
    {
        countDownPanel.gameObject.SetActive(show);
    }
}
