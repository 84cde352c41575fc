using UnityEngine;
using X_UniTMX;

/// <summary>
/// Put on the "Map" object by MapLoader so the loaded map can be reached from the scene.
/// </summary>
public class MapData : MonoBehaviour
{
    public Map map;
}
