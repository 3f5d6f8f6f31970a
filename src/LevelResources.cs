/*
 * Exposes the most recently awakened instance statically so others reach outlineMaterials.
 */
using UnityEngine;

public class LevelResources : MonoBehaviour
{
    public static LevelResources instance;
    public Material[] outlineMaterials;
    void Awake()
    {
        instance = this;
    }

}
