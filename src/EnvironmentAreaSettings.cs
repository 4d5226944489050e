/*
 * Sizes a world-space canvas and two sets of map panels, radar and satellite, from one square
 * battle layout. The layout is a valid inner area of width by length with a ring of invalid area
 * around it of the given thickness. Each public setter returns at once when active is false. The
 * panel setters log an error and change nothing if any of the five panel references is missing.
 * Outer panels get the full size, and the two inner panels get the valid size. The environment
 * panel's UIRectangle draws the ring at the invalid thickness.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentAreaSettings : MonoBehaviour
{
    /*
    由UI系统Canvas组件直接转换过来的RectTransform，即： UI系统Canvas的RectTransform组件 + UI系统Canvas的Canvas组件
    */
    [System.Serializable]
    public class UIPanel_WorldSpace
    {
        /// <summary>
        /// The five panels below are all required: each panel setter checks every one of them
        /// before resizing any.
        /// </summary>
        public RectTransform rootPanel = null;                  //  地图总面板
        public RectTransform environmentPanel = null;           //  环境显示面板
        public RectTransform battleAreaPanel = null;            //  合理战斗区域面板
        public RectTransform battleAreaOutlinePanel = null;     //  合理战斗区域轮廓面板
        public RectTransform contentPanel = null;               //  地图渲染面板
    }

    //=======================================场景环境设定=============================================
    public RectTransform UICanvas_WorldSpace = null;


    //=========================场景环境区域设定========================================================
    public float validBattleAreaWidth       = 35000f;           //  合理战斗区域的宽度
    /// <summary>
    /// The outer size used throughout is this value plus twice the thickness. With the defaults,
    /// that is 35000 + 2 × 35000 = 105000.
    /// </summary>
    public float validBattleAreaLength      = 35000f;           //  合理战斗区域的长度
    /// <summary>
    /// Used both to pad the outer size on each side and as the ring width of the environment
    /// panel's UIRectangle.
    /// </summary>
    public float invalidBattleAreaThickness = 35000f;           //  不合理战斗区域的厚度
    //=========================场景雷达小地图========================================================
    public UIPanel_WorldSpace radarMap_UIPanels;
    //=========================场景卫星大地图========================================================
    public UIPanel_WorldSpace sateliteMap_UIPanels;

    /// <summary>
    /// Checked at the top of each setter. When it is false, the transform, canvas and panels are
    /// left as they are.
    /// </summary>
    public bool active = true;                                  //  开启当前组件

    /// <summary>
    /// 开启海量战斗视角的时候，修改视景体的大小
    /// </summary>
    public  float handeVisualScaleFactor                        //  修改视景体的缩放值:手型小地图随着放大会越来越小,不然会越来越大，遮挡视角
    {
        get
        {
            // Returns a constant 1 whatever the scene state.
            return 1f;
        }
    }



    /// <summary>
    /// 设置环境中心为坐标原点
    /// </summary>
    public void SetPositionToTheSceneCenter()
    {
        if (active == false)
            return;
        // Moves the environment to the world origin with no rotation and unit scale.
        transform.position = Vector3.zero;

        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 设置UI系统的Canvas组件的渲染模式为世界空间渲染
    /// </summary>
    public void Set_UICanvas_WorldSpace()
    {
        if (active == false)
            return;

        if (UICanvas_WorldSpace == null)
        {
            Debug.LogError("please set the UI Canvas which render mode is world Space to the EnvironmentAreaSettings Component in the scene!");
            return;
        }

        // The canvas covers the valid area plus the invalid ring on both sides, so that it matches
        // the outer size used for the root, environment and content panels.
        UICanvas_WorldSpace.sizeDelta = new Vector2(validBattleAreaWidth + 2 * invalidBattleAreaThickness, validBattleAreaLength + 2 * invalidBattleAreaThickness);
    }

    /// <summary>
    /// 设置雷达小地图UI
    /// </summary>
    public void SetRadarMapUI_UICanvasWorldSpace()
    {
        if (active == false)
            return;

        // All five references are checked before any size is written, so a missing panel leaves
        // the radar map wholly unchanged instead of half resized.
        if ((radarMap_UIPanels.rootPanel == null) ||
           (radarMap_UIPanels.environmentPanel == null) ||
           (radarMap_UIPanels.battleAreaPanel == null) ||
           (radarMap_UIPanels.battleAreaOutlinePanel == null) ||
           (radarMap_UIPanels.contentPanel == null)
          )
        {
            Debug.LogError("please set the radar map UI panels of the EnvironmentAreaSettings Component in the scene!");
            return;
        }

        radarMap_UIPanels.rootPanel.sizeDelta = new Vector2(validBattleAreaWidth + 2 * invalidBattleAreaThickness, validBattleAreaLength + 2 * invalidBattleAreaThickness);
        radarMap_UIPanels.environmentPanel.sizeDelta = new Vector2(validBattleAreaWidth + 2 * invalidBattleAreaThickness, validBattleAreaLength + 2 * invalidBattleAreaThickness);
        // Needs a UIRectangle on the environment panel, whose thickness is set to the invalid ring
        // width around the inner battle area.
        radarMap_UIPanels.environmentPanel.GetComponent<UIRectangle>().thickness = invalidBattleAreaThickness;
        // The battle area and its outline get only the valid size, which sits inside the larger
        // environment and content panels.
        radarMap_UIPanels.battleAreaPanel.sizeDelta = new Vector2(validBattleAreaWidth, validBattleAreaLength);
        radarMap_UIPanels.battleAreaOutlinePanel.sizeDelta = new Vector2(validBattleAreaWidth, validBattleAreaLength);
        radarMap_UIPanels.contentPanel.sizeDelta = new Vector2(validBattleAreaWidth + 2 * invalidBattleAreaThickness, validBattleAreaLength + 2 * invalidBattleAreaThickness);
    }

    /// <summary>
    /// 设置卫星大地图UI
    /// </summary>
    public void SetSateliteMapUI_UICanvasWorldSpace()
    {
        if (active == false)
            return;

        // Same checks and sizes as the radar setter, applied to the satellite panel set.
        if ((sateliteMap_UIPanels.rootPanel == null) ||
          (sateliteMap_UIPanels.environmentPanel == null) ||
          (sateliteMap_UIPanels.battleAreaPanel == null) ||
          (sateliteMap_UIPanels.battleAreaOutlinePanel == null) ||
          (sateliteMap_UIPanels.contentPanel == null)
         )
        {
            Debug.LogError("please set the satelite map UI panels of the EnvironmentAreaSettings Component in the scene!");
            return;
        }

        sateliteMap_UIPanels.rootPanel.sizeDelta = new Vector2(validBattleAreaWidth + 2 * invalidBattleAreaThickness, validBattleAreaLength + 2 * invalidBattleAreaThickness);
        sateliteMap_UIPanels.environmentPanel.sizeDelta = new Vector2(validBattleAreaWidth + 2 * invalidBattleAreaThickness, validBattleAreaLength + 2 * invalidBattleAreaThickness);
        sateliteMap_UIPanels.environmentPanel.GetComponent<UIRectangle>().thickness = invalidBattleAreaThickness;
        sateliteMap_UIPanels.battleAreaPanel.sizeDelta = new Vector2(validBattleAreaWidth, validBattleAreaLength);
        sateliteMap_UIPanels.battleAreaOutlinePanel.sizeDelta = new Vector2(validBattleAreaWidth, validBattleAreaLength);
        sateliteMap_UIPanels.contentPanel.sizeDelta = new Vector2(validBattleAreaWidth + 2 * invalidBattleAreaThickness, validBattleAreaLength + 2 * invalidBattleAreaThickness);
    }
}
