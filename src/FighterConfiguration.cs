/*
 * Holds per-aircraft tuning values and scene references for speed, rotation, tail flame,
 * viewpoints, machine gun, missiles and health, set in the Unity inspector; it has no behaviour of
 * its own.
 */
using UnityEngine;

public class FighterConfiguration : MonoBehaviour
{
    /* Aircraft Setting - Speed */
    public float speedMax = 2850;
    public float speedCruising = 600f;
    public float speedMin = 150f;
    public float thrustMinWait;

    /* Aircraft Setting - Mode Rotation */
    public float acceleR = 2.4f;
    public float deceleR = 9.5f;
    public float powerAfterBurnerR = 1.5f;
    public Vector3 addRotR = new Vector3(8.5f, 8f, 6.5f);
    public float pitchUpToDownR = 0.8f;

    /*Aircraft Setting - Flame Effect */
    public ParticleSystem[] tailFlameArray;
    public float tailFlameMaxSpeed = 35;
    public float tailFlameSpeedDamping = 1;
    public float minRate;
    public float maxRate = 15;
    public float minColorAlpha;
    public float maxColorAlpha = 0.2f;
    public float fadeSpeedDamping = 10;
    public float minPitch = 1f;
    public float neutralPitch = 1.2f;
    public float maxPitch = 1.5f;
    public float fadePitchSpeed = 0.6f;

    /*Viewpoint */
    public Transform bodyPoint;
    public Transform cockpitPoint;
    public bool additional;
    public Transform additionalPoint;

    /*MachineGun */
    public PoolItem bulletPrefab;
    public bool bulletInfinite;
    public int bulletMaxNum = 1000;
    public Transform openFirePoint;
    public PoolItem openFireEffect;
    public AudioClip openFireAudio;
    public float openFirePositionRandomOffset = 0.1f;
    public int openFireFPS = 8;
    public float maxHeat = 100f;
    public float heatingSpeed = 25f;
    public float coolDownSpeed = 15f;

    /*Missile */
    public Transform aimStartPoint;
    public GameObject generalMissileStateUI;
    public PoolItem generalMissilePrefab;
    public string generalMissileDisplayName = "MSL";
    public int generalMissileMaxNum = 100;
    public bool generalMissileInfinite;
    public float generalMissileReloadTime = 6;
    public MissileMountInfo[] generalMissileMountInfos;

    
    public GameObject specialMissileStateUI;
    public PoolItem specialMissilePrefab;
    public string specialMissileDisplayName = "AAM";
    public int specialMissileMaxNum = 30;
    public bool specialMissileInfinite;
    public float specialMissileReloadTime = 6;
    public MissileMountInfo[] specialMissileMountInfos;
    /* health  */
    public int lifeMax = 200;
    /// <summary>
    /// Chosen per aircraft through lifeMode below, and it defaults to Normal, the first member.
    /// </summary>
    public enum LifeMode
    {
        Normal,Recover
    }
    public LifeMode lifeMode;

    public int recoverDelta = 50;
    public float recoverInterval = 10;

    public DamageEffectInfo[] damageEffectInfos;
    public PoolItem unitDieEffect;
    
    /// <summary>
    /// The Range attribute limits the inspector field to 0 through 100, so the value reads as a
    /// percentage.
    /// </summary>
    [Range(0,100)]
    public int collideLossPercent = 50;
    /// <summary>
    /// -1 sets every bit of the mask, so by default every layer is included.
    /// </summary>
    public LayerMask collideLossLayerMask = -1;

    /// <summary>
    /// Serializable so that arrays of these nested classes appear and save in the inspector.
    /// stateUI_Index is a plain int with no range check here.
    /// </summary>
    [System.Serializable]
    public class MissileMountInfo
    {
        public Transform mountPoint;
        public int stateUI_Index;
    }
    [System.Serializable]
    public class DamageEffectInfo
    {
        public GameObject effect;
        /// <summary>
        /// Each entry pairs an effect object with a life threshold, 50 by default.
        /// </summary>
        public int triggerLife = 50;
    }
}
