using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Radar minimap. Each frame it keeps one pooled UI item per unit found by the target and ally
/// tags, placed on the radar panel at the unit's offset from the fighter on the XZ plane times the
/// radar scale, and recycles the items of units that are gone.
/// </summary>
public class FighterRadarSystem : MonoBehaviour
{
    public RectTransform radarPanel;
    public PoolItem radarUIItemPrefab;
    public string[] targetTagArray;
    public string[] allyTagArray;
    public Color targetUIItemColor = Color.red;
    public Color allyUIItemColor = Color.green;

    /// <summary>
    /// Radar units per world unit while no attack target is reported.
    /// </summary>
    public float radarScale = 0.05f;
    public float fadeScaleSpeed = 2f;

    /// <summary>
    /// Raised for every item each frame, with the unit and its UI item.
    /// </summary>
    public event Action<GameObject, GameObject> RadarUIItemAnimationEvent;

    private Pool m_UIItemPool;
    private Dictionary<GameObject, GameObject> m_Unit_UIItemDic = new Dictionary<GameObject, GameObject>();
    private List<GameObject> m_FoundUnitList = new List<GameObject>();
    private GameObject m_AttackTarget;
    private float m_CurrentRadarScale;

    private void Start()
    {
        m_UIItemPool = PoolManager.GetInstance().GetPool_AutoCreate(radarUIItemPrefab);
        m_CurrentRadarScale = radarScale;
    }

    public void ShowUIMapOnScreen(bool show)
    {
        radarPanel.gameObject.SetActive(show);
    }

    /// <summary>
    /// Takes the missile system's attack target, or null, every frame.
    /// </summary>
    public void FadeScaleEvent(GameObject target)
    {
        m_AttackTarget = target;
    }

    private void Update()
    {
        // The scale eases until the attack target fits inside the radar, and back to radarScale
        // without one.
        float targetScale = radarScale;
        if (m_AttackTarget != null)
        {
            Vector3 offset = m_AttackTarget.transform.position - transform.position;
            float distance = new Vector2(offset.x, offset.z).magnitude;
            float radius = Mathf.Min(radarPanel.rect.width, radarPanel.rect.height) / 2f;
            if (distance * radarScale > radius)
            {
                targetScale = radius / distance;
            }
        }
        m_CurrentRadarScale = Mathf.Lerp(m_CurrentRadarScale, targetScale, Time.deltaTime * fadeScaleSpeed);

        m_FoundUnitList.Clear();
        DrawUnits(targetTagArray, targetUIItemColor);
        DrawUnits(allyTagArray, allyUIItemColor);

        List<GameObject> goneUnits = new List<GameObject>();
        foreach (var item in m_Unit_UIItemDic)
        {
            if (!m_FoundUnitList.Contains(item.Key))
            {
                item.Value.GetComponent<PoolItem>().Recycle();
                goneUnits.Add(item.Key);
            }
        }
        for (int i = 0; i < goneUnits.Count; i++)
        {
            m_Unit_UIItemDic.Remove(goneUnits[i]);
        }
    }

    private void DrawUnits(string[] tagArray, Color color)
    {
        for (int i = 0; i < tagArray.Length; i++)
        {
            GameObject[] units = GameObject.FindGameObjectsWithTag(tagArray[i]);
            foreach (var unit in units)
            {
                if (unit == gameObject)
                {
                    continue;
                }

                GameObject uiItem;
                if (!m_Unit_UIItemDic.TryGetValue(unit, out uiItem))
                {
                    uiItem = m_UIItemPool.SpawnGameObjectPoolItem(radarPanel.position, Quaternion.identity);
                    uiItem.transform.SetParent(radarPanel, false);
                    m_Unit_UIItemDic.Add(unit, uiItem);
                }
                m_FoundUnitList.Add(unit);

                Vector3 offset = unit.transform.position - transform.position;
                RectTransform rectTrans = uiItem.GetComponent<RectTransform>();
                rectTrans.anchorMin = new Vector2(0.5f, 0.5f);
                rectTrans.anchorMax = new Vector2(0.5f, 0.5f);
                rectTrans.anchoredPosition = new Vector2(offset.x, offset.z) * m_CurrentRadarScale;
                uiItem.GetComponent<Image>().color = color;

                SafeEvent.Invoke(RadarUIItemAnimationEvent, unit, uiItem);
            }
        }
    }
}
