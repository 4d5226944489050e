/*
 * Gives a press-and-release button feedback. While pressed, the background shrinks to
 * BGScaleWhenPress of the size it had at Awake and the alpha moves to pressedAlpha. On release,
 * both go back. The pointer handlers only flip m_IsPressed and fire their events, and FixedUpdate
 * applies the visuals on each fixed step. Awake needs a CanvasGroup and BGImage to be set.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems;

public class VirtualButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IPointerClickHandler
{
	public Image BGImage;
	[Range(0.1f,1f)]
	public float BGScaleWhenPress = 0.7f ;
	public float animationSpeed = 30f;

	public bool useAnimation;

	public bool buttonFadeAlpha;
	public float normalAlpha = 1f;
	public float pressedAlpha = 1f;
	public float fadeAlphaSpeed = 0.1f;
	
	private Vector2 m_OriginalSize ;
	private Vector2 m_PressSize ;

	public UnityEngine.Events.UnityEvent OnPointerDownEvent ;//按压按钮时要触发的Event
	public UnityEngine.Events.UnityEvent OnPointerUpEvent ;//释放按钮时要触发的Event
	public UnityEngine.Events.UnityEvent OnPointerClickEvent ;//当按从按钮抬起时触发

	public bool IsPressed
	{
		get { return m_IsPressed ; }
	}
	
	void Awake()
	{
		m_OriginalSize = BGImage.rectTransform.sizeDelta ;
		// For example, a 100x100 background with a scale of 0.7 gives a pressed size of 70x70.
		m_PressSize = m_OriginalSize * BGScaleWhenPress ;
		
		m_CanvasGroup = GetComponent<CanvasGroup>();
		m_CanvasGroup.alpha = normalAlpha;
	}
	
	private bool m_IsPressed;

	private CanvasGroup m_CanvasGroup ;

	void FixedUpdate()
	{
		if(IsPressed)
		{
			if(useAnimation)
			{
				// With animation on, the size moves by animationSpeed UI units per fixed step. At
				// the default of 30, going from 100 to 70 takes one step.
				BGImage.rectTransform.sizeDelta = Vector2.MoveTowards(BGImage.rectTransform.sizeDelta,m_PressSize,animationSpeed) ;		
			}
			else
			{
				BGImage.rectTransform.sizeDelta = m_PressSize ;
			}
			
			if(buttonFadeAlpha)
				m_CanvasGroup.alpha = Mathf.MoveTowards(m_CanvasGroup.alpha,pressedAlpha,fadeAlphaSpeed);
			else
				m_CanvasGroup.alpha = pressedAlpha;
		}
		else
		{
			if(useAnimation)
			{
				BGImage.rectTransform.sizeDelta = Vector2.MoveTowards(BGImage.rectTransform.sizeDelta,m_OriginalSize,animationSpeed) ;		
			}
			else
			{
				BGImage.rectTransform.sizeDelta = m_OriginalSize ;
			}

			if(buttonFadeAlpha)
				m_CanvasGroup.alpha = Mathf.MoveTowards(m_CanvasGroup.alpha,normalAlpha,fadeAlphaSpeed);
			else
				m_CanvasGroup.alpha = normalAlpha;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		m_IsPressed = true;
		
		OnPointerDownEvent.Invoke() ;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		m_IsPressed = false;
		OnPointerUpEvent.Invoke() ;
	}

	/// <summary>
	/// The EventSystem sends a click only when the release happens over the same object as the
	/// press, so this can fire right after OnPointerUpEvent.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		OnPointerClickEvent.Invoke() ;
	}
}
