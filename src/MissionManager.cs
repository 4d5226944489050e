using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// Runs the mission intro. It fades the backdrop, types out sentenceArray, then fires
/// missionStartEvent once.
/// </summary>
public class MissionManager : MonoBehaviour
{


    /// <summary>
    /// Returns the last instance whose Awake ran, or null before any has run.
    /// </summary>
    public static MissionManager GetInstance()
    {
        return ms_Instance;
    }


    /// <summary>
    /// With describeMission false nothing is faded or typed, and missionStartEvent is never invoked
    /// from here.
    /// </summary>
    private void Awake()
    {
        // singleton
        ms_Instance = this;

        // check if mission should be described
        if (describeMission == true)
        {
            // mission before start
            missionBeforeStartEvent.Invoke();


            // bg initialize
            Bg_Initialize();

            // describer initialize
            Describer_Initialize();

            // describer start
            Describer_Start();
        }
    }


    private void Update()
    {
        // check if mission should be described
        if (describeMission == true)
        {
            // update bg
            BG_Update();

            // update describer
            Describer_Update();

            // check describer end
            Describer_CheckEnd();
        }
    }


    public void MissileSuccess()
    {
        missionSuccessEvent.Invoke();
    }

    public void MissionFailure()
    {
        missionFailureEvent.Invoke();
    }

    /// <summary>
    /// Time.timeScale 0 also freezes Time.time, so the describer timers stop. Audio ignores the
    /// time scale, so every active source is paused by hand.
    /// </summary>
    public void PauseGame()
    {
        Time.timeScale = 0;
        // Find a list of all loaded audio sources in scene.
        AudioSource[] audioSources = FindObjectsOfType<AudioSource>();
        // Loop through the audio array, and pause any audio sources that are playing.
        foreach (AudioSource audioS in audioSources)
        {
            audioS.Pause();
        }
    }

    /// <summary>
    /// Resumes the sources paused above; sources that were stopped stay stopped.
    /// </summary>
    public void UnPauseGame()
    {
        Time.timeScale = 1;
        // Find a list of all loaded audio sources in scene.
        AudioSource[] audioSources = FindObjectsOfType<AudioSource>();
        // Loop through the audio array, and resume any paused audio sources.
        foreach (AudioSource audioS in audioSources)
        {
            audioS.UnPause();
        }
    }

    public void ReloadCurrentScene()
    {
        // Reloads by name, so the active scene is loaded fresh from its saved state.
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }


    private void Bg_Initialize()
    {
        BG.gameObject.SetActive(true);
    }

    private void BG_Update()
    {
        if (BG.gameObject.activeInHierarchy == true)
        {
            // decrease alpha to zero
            float alpha = BG.color.a;
            // With BGFadeSpeed 1 an opaque backdrop fades out in one second. MoveTowards lands
            // exactly on 0, so the equality check below is reached.
            alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime * BGFadeSpeed);
            // set alpha
            Color result = new Color(BG.color.r, BG.color.g, BG.color.b, alpha);
            BG.color = result;


            // if alpha is zero
            if (alpha == 0)
            {
                // Deactivating ends the fade, since the check above skips an inactive backdrop.
                BG.gameObject.SetActive(false);
            }
        }
    }


    private void Describer_Initialize()
    {
        // assign audio source
        if (typeAudio != null)
        {
            // The source is added only when a clip exists; the typing code checks it for null.
            m_TypeAudioSource = gameObject.AddComponent<AudioSource>();
            m_TypeAudioSource.clip = typeAudio;
            m_TypeAudioSource.pitch = audioPitch;
        }


        // set text
        typeText.text = "";
    }

    /// <summary>
    /// With an empty sentenceArray the describer ends at once. The back-dated final wait lets
    /// missionStartEvent fire on the first Update.
    /// </summary>
    private void Describer_Start()
    {
        // start the describer
        m_IsActive = true;

        // start with pause between sentences
        m_Continue = false;
        // Back-dating by sentenceInterval lets the first sentence start on the first Update
        // instead of after a pause.
        m_SentencePauseTimer = Time.time - sentenceInterval;


        // start sentence index
        m_SentenceIndex = 0;


        // check end
        if (m_SentenceIndex >= sentenceArray.Length)
        {
            // deactive
            m_IsActive = false;
            // sign end
            m_DescriberEnd = true;
            // start final sentence wait
            m_FinalSentenceWaitTimer = Time.time - finalSentenceWait;
        }
    }

    private void Describer_Update()
    {
        // check if active
        if (m_IsActive == false)
        {
            return;
        }

        // pause
        if (m_Continue == false)
        {
            // Each sentence waits sentenceInterval seconds after the previous one finished.
            if (Time.time - m_SentencePauseTimer >= sentenceInterval)
            {
                // Typing time counts from here. Visible characters = elapsed / lettersPerSecond,
                // so 0.1 and 2.5 s show 25 characters.
                m_SentenceStartTimer = Time.time;
                // continue
                m_Continue = true;
            }
        }


        // sentence type animation
        else if (m_Continue == true)
        {
            // get sentence
            string sentence = sentenceArray[m_SentenceIndex];

            // get visible character count
            int visibleCharacterCount = (int)((Time.time - m_SentenceStartTimer) / lettersPerSecond);

            // animation
            if (visibleCharacterCount < sentence.Length)
            {
                // set text
                typeText.text = sentence.Substring(0, visibleCharacterCount);

                // type audio
                if (m_TypeAudioSource != null)
                {
                    // The clip restarts whenever it ends while a sentence is still typing.
                    if (m_TypeAudioSource.isPlaying == false)
                    {
                        m_TypeAudioSource.Play();
                    }
                }
            }

            // finish and start pause
            else if (visibleCharacterCount >= sentence.Length)
            {
                // set text manually
                typeText.text = sentence.Substring(0, sentence.Length);

                // type audio
                if (m_TypeAudioSource != null)
                {
                    if (m_TypeAudioSource.isPlaying == true)
                    {
                        m_TypeAudioSource.Stop();
                    }
                }

                // start pause
                m_Continue = false;
                // The finished sentence stays shown through this pause, until the next one starts
                // typing from zero characters.
                m_SentencePauseTimer = Time.time;


                // move on to next sentence
                m_SentenceIndex++;


                // check end
                if (m_SentenceIndex >= sentenceArray.Length)
                {
                    // deactive
                    m_IsActive = false;
                    // sign end
                    m_DescriberEnd = true;
                    // start final sentence wait
                    m_FinalSentenceWaitTimer = Time.time;
                }
            }


        }
    }


    /// <summary>
    /// Fires missionStartEvent finalSentenceWait seconds after the last sentence completes, then
    /// clears the text.
    /// </summary>
    private void Describer_CheckEnd()
    {
        // type over & final wait over
        if (m_DescriberEnd == true && (Time.time - m_FinalSentenceWaitTimer >= finalSentenceWait))
        {
            // Clearing m_DescriberEnd below makes the start event fire only once.
            typeText.text = "";

            // send messages to common triggers
            missionStartEvent.Invoke();


            // finish
            m_DescriberEnd = false;
        }
    }


    // mission status
    public bool describeMission;
    // mission before start event
    public UnityEvent missionBeforeStartEvent;
    // mission start event
    public UnityEvent missionStartEvent;
    // mission success event
    public UnityEvent missionSuccessEvent;
    // mission failure event
    public UnityEvent missionFailureEvent;
    // mission image bg
    public Image BG;
    // mission type text
    public Text typeText;
    // continue
    private bool m_Continue;
    // pause timer
    private float m_SentencePauseTimer;
    // final sentence wait timer
    private float m_FinalSentenceWaitTimer;
    // describe variables
    public string[] sentenceArray;
    // sentence index
    private int m_SentenceIndex;
    // sentence start timer
    private float m_SentenceStartTimer;
    // is active
    private bool m_IsActive;


    // type audio
    public AudioClip typeAudio;
    // type audio source
    private AudioSource m_TypeAudioSource;


    // describer end
    private bool m_DescriberEnd;


    // mission manager
    private static MissionManager ms_Instance;


    // bg fade speed
    public float BGFadeSpeed = 1f;
    // letters per seconds
    public float lettersPerSecond = 0.1f;
    // sentence interval
    public float sentenceInterval = 1f;
    // final sentence wait
    public float finalSentenceWait = 2f;


    // audio pitch
    public float audioPitch = 1.0f;
}
