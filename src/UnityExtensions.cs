/*
 * Adds a bit test on LayerMask, used by Missile to match a hit layer.
 */
using UnityEngine;

public static class UnityExtensions
{
    public static bool Contains(this LayerMask mask, int layer)
    {
        // The OR leaves the mask unchanged only if the layer's bit is already set. For example,
        // layer 9 tests bit 512.
        return mask == (mask | (1 << layer));
    }
}
