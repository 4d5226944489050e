using UnityEngine;

/// <summary>
/// Shows the cockpit HUD in the cockpit view and the normal HUD in the other views.
/// </summary>
public class FighterHUDSystem : MonoBehaviour
{
    public RectTransform normalHUDPanel;
    public RectTransform cockpitHUDPanel;

    public void ShowCockpitHUDInterface(bool isInCockpit)
    {
        cockpitHUDPanel.gameObject.SetActive(isInCockpit);
        normalHUDPanel.gameObject.SetActive(!isInCockpit);
    }
}
