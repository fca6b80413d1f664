// Stand-in for the PrefabLightmapData community script (stores a prefab's baked lightmaps and applies them to its
// renderers when instantiated). There is no lighting engine and no baked lightmap, so ApplyLightmaps has nothing to
// apply.
using UnityEngine;

/// <summary>The baked lightmaps of a prefab.</summary>
public class PrefabLightmapData : MonoBehaviour
{
    /// <summary>Applies the prefab's baked lightmaps to its renderers (none exist here).</summary>
    public void ApplyLightmaps()
    {
    }
}
