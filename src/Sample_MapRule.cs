/*
 * A minimal IMapRule: every position is accessible, the main camera moves to the map's top at the
 * end, and a tile whose type property is "depart" places the Player object there and is not drawn.
 */
using UnityEngine;
using X_UniTMX;

public class Sample_MapRule : IMapRule
{
    public override bool IsAccessible(Map mapData, double mapX, double mapY, double step, DirectionState direction, Vector2 characterSize)
    {
        return true;
    }

    public override void ApplyRuleOnMapStart(Map mapData, GameObject mapObject)
    {
    }
    
    public override void ApplyRuleOnMapEnd(Map mapData, GameObject mapObject, MapLoader mapLoader) {
        // Uses the map height in rows, not world units, with z at -10.
        Camera.main.transform.position = new Vector3(0, mapData.Height, -10);
    }

    public override void ApplyRuleOnLayer(Map map, Layer layerData, GameObject layerObject) { }
    
    public override TileMapState ApplyRuleOnTile(Map map, Tile tileData, Vector3 position, TileLayer tileLayer)
    {
        if (tileData.GetPropertyAsString("type") == "depart")
        {
            // GameObject.Find returns null when no object named Player exists, and the next line
            // would then throw.
            GameObject player = GameObject.Find("Player");
            player.transform.position = position;

            return TileMapState.NONE;
        }
        return TileMapState.MAP;
    }
    public override void ApplyRuleOnTileObject(Map map, Tile tileData, GameObject gameObject, TileLayer tileLayer) { }
}
