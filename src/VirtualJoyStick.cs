/*
 * Reads a fixed-position on-screen stick. Pointer down and drag both call Touch, which maps the
 * press into the background rect, moves the knob and stores an input vector of length at most 1.
 * Each call then fires its start or move event with that vector. Release clears the vector, and
 * FixedUpdate brings the knob back and fades the CanvasGroup alpha based on m_IsPressed.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems ;

public class VirtualJoyStick : MonoBehaviour ,IDragHandler, IPointerUpHandler, IPointerDownHandler
{
	[System.Serializable]
	public class VirtualJoyStickEvent : UnityEngine.Events.UnityEvent<Vector2>{};
	
	public Image backgroundImage;
	public Image joystickImage;
	public float joystickReturnRate = 20f ;
	
	public bool joyStickFadeAlpha;
	public float normalAlpha = 1f;
	public float pressedAlpha = 1f;
	public float fadeAlphaSpeed = 0.1f;
	
	private CanvasGroup m_CanvasGroup ;
	
	private bool m_IsPressed;
	public bool IsPressed
	{
		get { return m_IsPressed ; }
	}

	private Vector2 m_CurrentInputVector;
		
	public VirtualJoyStickEvent OnStartMoveEvent ;
	public VirtualJoyStickEvent OnMoveEvent ;
	public VirtualJoyStickEvent OnEndMoveEvent ;

	public Vector2 GetInputVector()
	{
		return m_CurrentInputVector;
	}

	public void Awake()
	{
		m_CanvasGroup = GetComponent<CanvasGroup>();
		m_CanvasGroup.alpha = normalAlpha;
	}
	
	public virtual void OnPointerDown(PointerEventData eventData)
	{
		Touch(eventData);
		OnStartMoveEvent.Invoke(m_CurrentInputVector);
	}
	
	public virtual void OnDrag(PointerEventData eventData)
	{
		Touch(eventData);
		OnMoveEvent.Invoke(m_CurrentInputVector);
	}
	
	public virtual void OnPointerUp(PointerEventData eventData)
	{
		// Only the stored vector is reset here; the knob image moves back over the next fixed
		// steps.
		m_IsPressed = false;
		m_CurrentInputVector = Vector2.zero;
		
		OnEndMoveEvent.Invoke(m_CurrentInputVector);
	}
	
	private void Touch(PointerEventData eventData)
	{
		m_IsPressed = true;

		Vector2 localPos;
		// Each axis is scaled by its own size, so a non-square background still maps its edges to
		// 1. For example, with 200x100, local (50,25) becomes (0.5,0.5), with magnitude 0.71,
		// which is not clamped. The knob then sits at (50,25).
		if(RectTransformUtility.ScreenPointToLocalPointInRectangle(backgroundImage.rectTransform,eventData.position,eventData.pressEventCamera,out localPos))//当按压坐标点在背景区域中
		{
			localPos.x = localPos.x / backgroundImage.rectTransform.sizeDelta.x ;
			localPos.y = localPos.y / backgroundImage.rectTransform.sizeDelta.y ;

			localPos.x = localPos.x * 2f ;
			localPos.y = localPos.y * 2f ;

			if(localPos.magnitude > 1f)
			{
				localPos = localPos.normalized ;
			}
			
			joystickImage.rectTransform.anchoredPosition = new Vector2(
				localPos.x * (backgroundImage.rectTransform.sizeDelta.x / 2f),
				localPos.y * (backgroundImage.rectTransform.sizeDelta.y / 2f)
			);

			m_CurrentInputVector = new Vector2(
				localPos.x,
				localPos.y
			);
		}
	}
	
	public void FixedUpdate()
	{
		if(m_IsPressed==false)
		{
			// The knob moves joystickReturnRate units per fixed step; at 20, a knob at 100 takes
			// five steps to reach the centre.
			if(joystickImage.rectTransform.anchoredPosition.magnitude > Mathf.Epsilon)
				joystickImage.rectTransform.anchoredPosition = Vector2.MoveTowards(joystickImage.rectTransform.anchoredPosition,Vector2.zero,joystickReturnRate);
			
			if(joyStickFadeAlpha)
				m_CanvasGroup.alpha = Mathf.MoveTowards(m_CanvasGroup.alpha,normalAlpha,fadeAlphaSpeed);
			else
				m_CanvasGroup.alpha = normalAlpha;
		}
		else
		{
			if(joyStickFadeAlpha)
				m_CanvasGroup.alpha = Mathf.MoveTowards(m_CanvasGroup.alpha,pressedAlpha,fadeAlphaSpeed);
			else
				m_CanvasGroup.alpha = pressedAlpha;
		}
		
		
	}
}
