/*
 * Turns touches on a screen-sized image into a two-axis input vector, with the stick base
 * appearing wherever the player presses. On pointer down, the background is first moved under the
 * finger and kept inside screenImage. Touch then places the knob and stores a vector whose length
 * is at most 1, and the start, move and end events pass that vector on. FixedUpdate reads the
 * pressed flag set by the handlers to bring the knob back and fade the CanvasGroup alpha. Awake
 * needs a CanvasGroup on the same object.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems ;

public class DynamicVirtualStick : MonoBehaviour ,IDragHandler, IPointerUpHandler, IPointerDownHandler
{
	[System.Serializable]
	public class DynamicJoyStickEvent : UnityEngine.Events.UnityEvent<Vector2>{};
	
	/// <summary>
	/// The rect that receives presses; its local space is where the background's anchoredPosition
	/// is worked out and clamped.
	/// </summary>
	public Image screenImage;
	public Image backgroundImage;
	public Image joystickImage;
	
	/// <summary>
	/// Distance in UI units that the released knob moves back toward the centre on each fixed step.
	/// </summary>
	public float joystickReturnRate = 20f ;
	
	public bool joyStickFadeAlpha;
	public float pressedAlpha = 1f;
	public float normalAlpha = 0.5f;
	public float fadeAlphaSpeed = 0.1f;
	
	private CanvasGroup m_CanvasGroup ;
	
	private bool m_IsPressed;
	public bool IsPressed
	{
		get { return m_IsPressed ; }
	}
	
	private Vector2 m_CurrentInputVector;
	
	public DynamicJoyStickEvent OnStartMoveEvent ;
	public DynamicJoyStickEvent OnMoveEvent ;
	public DynamicJoyStickEvent OnEndMoveEvent ;
	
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
		//点下时才是调整背景的真正位置
		m_IsPressed = true;
		
		Vector2 localPos;
		// If the press would let the background stick out past the screen rect on an axis, the
		// centre is pulled in until its edge meets the screen edge. For example, with a screen
		// half-width of 500 and a background half-width of 100, a press at x=450 gives |450+100| =
		// 550 > 500, so posX becomes 500-100 = 400.
		if(RectTransformUtility.ScreenPointToLocalPointInRectangle(screenImage.rectTransform,eventData.position,eventData.pressEventCamera,out localPos))
		{
			float posX = localPos.x; float posY = localPos.y;
			float signX = Mathf.Sign(localPos.x) ;
			float signY = Mathf.Sign(localPos.y) ;
			
			float halfBackgroundRectTransformSizeDeltaX = backgroundImage.rectTransform.sizeDelta.x / 2 ;
			float halfScreenRectTransformSizeDeltaX = screenImage.rectTransform.sizeDelta.x / 2 ;
			
			float halfBackgroundRectTransformSizeDeltaY = backgroundImage.rectTransform.sizeDelta.y / 2 ;
			float halfScreenRectTransformSizeDeltaY = screenImage.rectTransform.sizeDelta.y / 2 ;
			
			if(Mathf.Abs(localPos.x + signX * halfBackgroundRectTransformSizeDeltaX) > halfScreenRectTransformSizeDeltaX)
			{
				posX = signX * halfScreenRectTransformSizeDeltaX - signX * halfBackgroundRectTransformSizeDeltaX ;
			}
			
			if(Mathf.Abs(localPos.y + signY * halfBackgroundRectTransformSizeDeltaY) > halfScreenRectTransformSizeDeltaY)
			{
				posY = signY * halfScreenRectTransformSizeDeltaY - signY * halfBackgroundRectTransformSizeDeltaY ;
			}
			
			backgroundImage.rectTransform.anchoredPosition = new Vector2(posX,posY);
		}
		
		// Touch runs only after the background has moved, so on the first frame the knob offset is
		// measured from the new centre.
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
		m_IsPressed = false;
		m_CurrentInputVector = Vector2.zero;
		// The end event always reports Vector2.zero. The knob is left where it is, and FixedUpdate
		// brings it back.
		OnEndMoveEvent.Invoke(m_CurrentInputVector);
	}
	
	private void Touch(PointerEventData eventData)
	{
		m_IsPressed = true;
		
		Vector2 localPos;
		// If the screen point cannot be mapped into the background rect, neither the knob nor
		// m_CurrentInputVector changes.
		if(RectTransformUtility.ScreenPointToLocalPointInRectangle(backgroundImage.rectTransform,eventData.position,eventData.pressEventCamera,out localPos))//当按压坐标点在背景区域中
		{
			// Dividing by the full size and doubling scales the background edge to 1 on each axis.
			// For example, with a 200x200 background, local (150,0) becomes 1.5, is normalized to
			// (1,0), and puts the knob at (100,0) on the rim.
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
			// The Epsilon check skips the write once the knob is back at the centre.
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
