/*
 * Sends a pooled particle effect back to its pool in the first Update where none of its child
 * particle systems is still playing. It unparents the effect first so that it doesn't go back to
 * the pool still under its last parent.
 */
using UnityEngine;

public class Effect : PoolItem
{

    private ParticleSystem[]                    m_ParticleSystemArray;

    private void Awake()
    {
        // Cached once. If there are no systems, the loop never clears the flag, and the effect is
        // recycled on its first Update.
        m_ParticleSystemArray = GetComponentsInChildren<ParticleSystem>();
    }
    private void Update()
    {
        bool isRecycle = true;                      //  播放完毕情况下：回池情况下 ：默认自动回池
        foreach(ParticleSystem each in m_ParticleSystemArray)
        {
            if (each.isPlaying == true)
            {
                isRecycle = false;
                break;                              //  如果特效还没有播放完毕，不进行回池，方式：延迟回池结束播放组件
            }
        }
        if (isRecycle == true )
        {
            transform.SetParent(null);
            Recycle();
        }
    }
}
