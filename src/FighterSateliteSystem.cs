using UnityEngine;

/// <summary>
/// The big satellite map. Its content panel is sized in world units by EnvironmentAreaSettings, so
/// the fighter's marker sits at the fighter's offset from the area centre and turns with its
/// heading.
/// </summary>
public class FighterSateliteSystem : MonoBehaviour
{
    public RectTransform sateliteMapPanel;
    public RectTransform fighterUIItem;
    public EnvironmentAreaSettings environmentAreaSettings;

    public void ShowUIMapOnScreen(bool show)
    {
        sateliteMapPanel.gameObject.SetActive(show);
    }

    private void Update()
    {
        if (!sateliteMapPanel.gameObject.activeInHierarchy)
        {
            return;
        }

        Vector3 offset = transform.position - environmentAreaSettings.transform.position;
        fighterUIItem.anchoredPosition = new Vector2(offset.x, offset.z);
        fighterUIItem.localEulerAngles = new Vector3(0f, 0f, -transform.eulerAngles.y);
    }
}
