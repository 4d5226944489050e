using UnityEngine;

/// <summary>
/// A missile's trail: it follows the mount point while attached and is left behind on detach.
/// </summary>
public interface ITrailEffect
{
    void Attach(Transform parent);
    void Detach();
}
