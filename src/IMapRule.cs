using UnityEngine;
using X_UniTMX;

/// <summary>
/// Rule a MapLoader applies while it builds a map: once at the start, for each layer, for each
/// tile (the returned state says whether the tile goes into the layer mesh, becomes its own
/// object or is not drawn), for each tile object, and once at the end. IsAccessible tells the
/// pathfinding whether a character of the given size can stand at a map position.
/// </summary>
public abstract class IMapRule : MonoBehaviour
{
    public abstract void ApplyRuleOnMapStart(Map mapData, GameObject mapObject);

    public abstract void ApplyRuleOnLayer(Map map, Layer layerData, GameObject layerObject);

    public abstract TileMapState ApplyRuleOnTile(Map map, Tile tileData, Vector3 position, TileLayer tileLayer);

    public abstract void ApplyRuleOnTileObject(Map map, Tile tileData, GameObject gameObject, TileLayer tileLayer);

    public abstract void ApplyRuleOnMapEnd(Map mapData, GameObject mapObject, MapLoader mapLoader);

    public abstract bool IsAccessible(Map mapData, double mapX, double mapY, double step, DirectionState direction, Vector2 characterSize);
}
