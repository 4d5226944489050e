using UnityEngine;

/// <summary>
/// Blood overlay image effect on the main camera. FighterLifeSystem sets bloodAmount from the lost
/// share of life. The renderer is not rebuilt here, so this only holds the amount it would draw.
/// </summary>
public class BloodScreenEffect : MonoBehaviour
{
    public float bloodAmount;
}
