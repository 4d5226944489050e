using UnityEngine;


// This script allows seamless and traversable terrain for flying.

[System.Serializable]
public class TerrainNeighbors : MonoBehaviour
{
    public Terrain left;
    public Terrain top;
    public Terrain right;
    public Terrain bottom;


    private void Start()
    {
        // Needs a Terrain on this object; a null side leaves that edge without a neighbour.
        GetComponent<Terrain>().SetNeighbors(left, top, right, bottom);
    }


}
