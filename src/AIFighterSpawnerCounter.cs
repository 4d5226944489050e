using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Gathers every spawner of one faction at start and fires allSpawnerRoundIsEndEvent a single time
/// once all of them report IsEnd. If no spawner of that faction exists, the check passes at once
/// and the event fires on the first frame.
/// </summary>
public class AIFighterSpawnerCounter : MonoBehaviour
{
    public AIFighterSpawner.AIFaction faction;
    public UnityEvent allSpawnerRoundIsEndEvent;
    private bool m_AllSpawnerRoundIsEndEventLock = false;

    // Start is called before the first frame update
    void Start()
    {
        var aiFighterSpawnerArray = GameObject.FindObjectsOfType<AIFighterSpawner>();

        // The list is gathered only here, so spawners created after Start are not tracked.
        m_SpawnerList.Clear();
        for(int i = 0; i < aiFighterSpawnerArray.Length; i++)
        {
            if(aiFighterSpawnerArray[i].faction == faction)
            {
                m_SpawnerList.Add(aiFighterSpawnerArray[i]);
            }
        }
    }

    void Update()
    {
        bool IsAllSpawnerEnd = true;
        for(int i = 0; i < m_SpawnerList.Count; i++)
        {
            if(!m_SpawnerList[i].IsEnd)
            {
                IsAllSpawnerEnd = false;
                break;
            }
        }
        // The lock keeps the event from firing again on later frames while all spawners stay
        // ended.
        if(IsAllSpawnerEnd && !m_AllSpawnerRoundIsEndEventLock)
        {
            m_AllSpawnerRoundIsEndEventLock = true;
            allSpawnerRoundIsEndEvent.Invoke();
        }
    }

    private List<AIFighterSpawner> m_SpawnerList = new List<AIFighterSpawner>();
}
