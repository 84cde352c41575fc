/*
 * Loads a Tiled TMX map from Resources when the scene starts, or reuses the Map cached in
 * GameSession for the same filename, and turns it into Unity objects. Start picks the filename,
 * loads the text asset and calls loadMap. loadMap parses or reuses the Map, calls
 * GenerateMeshAndApplyRule, optionally builds pathfinding routes and stores the Map back in the
 * session. GenerateMeshAndApplyRule builds one combined mesh per texture for each ordinary layer,
 * separate quads for tiles the rule turns into objects, and BoxCollider2D objects for the layer
 * named collision. The IMapRule in mapRule is called at map start, per tile, per layer, per tile
 * object and at map end.
 */
using UnityEngine;
using X_UniTMX;
using System.Collections.Generic;
using System.Xml;

public class MapLoader : MonoBehaviour {

    /// <summary>
    /// Static handle to the loader, assigned only at the end of Start, so it keeps its earlier
    /// value while the map is being built.
    /// </summary>
    public static MapLoader INSTANCE;

    /// <summary>
    /// Rule callbacks that decide per tile whether it joins the layer mesh, becomes its own object
    /// or is dropped. ApplyRuleOnMapStart and ApplyRuleOnTileObject are invoked on it without a
    /// null check, so it must be assigned before Start.
    /// </summary>
    public IMapRule mapRule;

    // Map data
    public TextAsset MapTMX { get; set; }
    /// <summary>
    /// Either built from MapTMX or taken from the GameSession cache when its filename matches.
    /// </summary>
    public Map TiledMap { get; set; }

    /// <summary>
    /// Resources path without extension; any part up to the last slash is passed to Map as the
    /// level folder.
    /// </summary>
    public string filename;

    public bool makeUniqueTiles = true;
    /// <summary>
    /// When true, layers whose shadow property is "1" get a shifted copy of each mesh that uses the
    /// map's shadow materials.
    /// </summary>
    public bool shadowTiles = false;
    [Tooltip("Set GameSession 'MapLoader_Filename' to set level filename")]
    public bool useSessionMap = true;
    /// <summary>
    /// Used for per-tile object materials and passed to Map; Start falls back to Sprites/Diffuse
    /// when it is unset.
    /// </summary>
    public Shader defaultMapShader;

    /// <summary>
    /// Pixels per world unit: 32-pixel tiles at 32 span one unit, and 16-pixel tiles span 0.5.
    /// </summary>
    public int pixelsToUnits = 32;
    /// <summary>
    /// When false, each tile's UV width and height are one pixel smaller, on top of the half-pixel
    /// inset on tx and ty.
    /// </summary>
    public bool pixelPerfect = true;

    [Header("Pathfinding")]
    public bool makePathfinding = true;
    /// <summary>
    /// Passed to PathfindingEngine.GetRoutesFromMap along with the map.
    /// </summary>
    public Vector2 pathfindingSize = Vector2.one;

    /// <summary>
    /// Captured in Start; every log line in loadMap prints the seconds elapsed since then.
    /// </summary>
    float timer;
    // Use this for initialization
    void Start () {
        if(defaultMapShader == null)
        {
            defaultMapShader = Shader.Find("Sprites/Diffuse");
        }
        
        Debug.Log("Starting MapLoader");
        timer = Time.realtimeSinceStartup;

        // Set defined level
        if(useSessionMap)
        {
            // GameSession values come back as object, so the filename has to be cast.
            object level = GameSession.Get("MapLoader_Filename");
            if(level != null)
            {
                filename = (string)level;
            }
        }

        // Load the map file
        MapTMX = Resources.Load(filename, typeof(TextAsset)) as TextAsset;

        // Build map
        loadMap();

        // Set after loadMap returns, so rule callbacks during the load cannot reach this loader
        // through INSTANCE; ApplyRuleOnMapEnd receives it as a parameter instead.
        INSTANCE = this;
    }

    /// <summary>
    /// Load and create the map
    /// </summary>
    public void loadMap()
    {
        // Check if a map is already loaded and if its the same file
        object level = GameSession.Get("MapLoader_SessionMap");
        // The cached Map is reused only when its Filename equals the current filename exactly; a
        // different level or an empty cache falls through to parsing the TMX text. The cast
        // assumes the session entry is a Map.
        if (level != null && ((Map)level).Filename.Equals(filename)) {
            Debug.Log("(" + (Time.realtimeSinceStartup - timer) + ") Reloading map data: " + MapTMX.name);
            // A reused Map keeps layers with IsMeshBuild set, so GenerateMeshAndApplyRule rebuilds
            // their meshes from the stored arrays instead of appending tile quads again.
            TiledMap = level as Map;
        } else {
            // Read the file
            Debug.Log("(" + (Time.realtimeSinceStartup - timer) + ") Reading map: " + MapTMX.name);
            XmlDocument xmlDoc = new XmlDocument();
            // Malformed XML throws here and nothing catches it, so Start stops before INSTANCE is
            // set.
            xmlDoc.LoadXml(MapTMX.text);

            // Create the map data
            Debug.Log("(" + (Time.realtimeSinceStartup - timer) + ") Building map data: " + MapTMX.name);
            string levelFolder = string.Empty;
            if(filename.Contains("/"))
            {
                // Example: "Levels/forest" gives "Levels/" with the trailing slash kept; a name
                // without a slash leaves the folder empty.
                levelFolder = filename.Substring(0, filename.LastIndexOf("/") + 1);
            }
            TiledMap = new Map(filename, xmlDoc, makeUniqueTiles, string.Empty, levelFolder, this.gameObject, defaultMapShader);
        }

        // Make GO and collider
        Debug.Log("(" + (Time.realtimeSinceStartup - timer) + ") Making map mesh and apply rule");
        // Runs on both the fresh and the cached path, so each call to loadMap creates a new set of
        // GameObjects.
        GenerateMeshAndApplyRule();

        // Create Route and proceed pathfinding info
        if(makePathfinding)
        {
            Debug.Log("(" + (Time.realtimeSinceStartup - timer) + ") Buiding pathfinding");
            // Runs after the mesh step, so it sees the Map with MapRule already assigned.
            PathfindingEngine.GetRoutesFromMap(TiledMap, pathfindingSize);
        }

        Debug.Log("(" + (Time.realtimeSinceStartup - timer) + ") Map loaded!");
        // Stores the Map, together with the mesh arrays cached on its layers, for the next loadMap
        // that uses the same filename.
        GameSession.Set("MapLoader_SessionMap", TiledMap);
    }
    
    /// <summary>
    /// Generate the mesh and apply the rule with it.
    /// </summary>
    void GenerateMeshAndApplyRule()
    {
        // Assigned first, so the Map carries the rule before any callback and before the
        // pathfinding step.
        TiledMap.MapRule = mapRule;

        // Create a game map object
        float tileHFactor = (float)TiledMap.TileHeight / pixelsToUnits;
        // Example: 16-pixel tiles with pixelsToUnits 32 give 0.5; the map object is scaled by
        // these factors at the end.
        float tileWFactor = (float)TiledMap.TileWidth / pixelsToUnits;

        GameObject mapObject = new GameObject("Map");
        // Puts the map object's origin at the map's top edge in world units: 20 rows of 32-pixel
        // tiles at 32 pixels per unit give y = 20.
        mapObject.transform.position = new Vector3(0, TiledMap.Height * tileHFactor, 0);
        // Vertical offset added to the positions handed to rules. With a factor of 1 it is 0; with
        // 20 rows of 16-pixel tiles the origin is at 10, so yOri = 10 - 10 * 0.5 = 5.
        float yOri = mapObject.transform.position.y - mapObject.transform.position.y * tileHFactor;
        TiledMap.MapObject = mapObject;

        // Attaches a MapData component that holds the Map to the map object.
        MapData mapData = mapObject.AddComponent<MapData>();
        mapData.map = TiledMap;
        
        // Create collider for game (in collision layer)
        TileLayer collisionLayer = null;
        
        // Called before any layer is processed, so the rule can prepare the map object first.
        mapRule.ApplyRuleOnMapStart(TiledMap, mapObject);

        // Create the mesh by layers
        for (int i = 0; i < TiledMap.Layers.Count; i++)
        {
            Tile tile;

            // The cast requires every entry in Layers to be a TileLayer; any other kind of layer
            // throws InvalidCastException here.
            TileLayer layer = (TileLayer)TiledMap.Layers[i];

            // Create collision layer
            bool isCollisionLayer = layer.Name.ToLower().Equals("collision");

            // Create simple layer Mesh
            List<Texture2D> textures = new List<Texture2D>();
            // These stay null for the collision layer, which never builds a mesh. The arrays are
            // sized by tileset count and indexed by a texture's position in textures.
            List<Vector3>[] vertices = null;
            List<int>[] triangles = null;
            List<Vector2>[] uvs = null;
            int[] vertexCount = null;
            
            // Calcul depth for tile layers
            if (isCollisionLayer)
            {
                // When several layers are named collision, in any case, the last one replaces the
                // earlier ones as the source of colliders.
                collisionLayer = layer;
                collisionLayer.LayerGameObject = new GameObject(collisionLayer.Name);
                collisionLayer.LayerGameObject.transform.parent = mapObject.transform;
                collisionLayer.LayerGameObject.transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                layer.LayerGameObject = new GameObject(layer.Name);
                layer.LayerGameObject.transform.parent = mapObject.transform;
                // Earlier layers get larger z: with 3 layers, index 0 sits at 0.03 and index 2 at
                // 0.01, which orders overlapping layers in depth.
                layer.LayerGameObject.transform.position = new Vector3(0, 0, (TiledMap.Layers.Count - i) / 100f);

                vertices = new List<Vector3>[TiledMap.TileSets.Count];
                triangles = new List<int>[TiledMap.TileSets.Count];
                uvs = new List<Vector2>[TiledMap.TileSets.Count];
                vertexCount = new int[TiledMap.TileSets.Count];

                // A layer already built on a cached Map reuses its stored textures and arrays. The
                // tile loop then appends nothing because IsMeshBuild is set, but rules still run
                // on every tile.
                if(layer.IsMeshBuild)
                {
                    textures = layer.MeshTextures;
                    vertices = layer.MeshVertices;
                    triangles = layer.MeshTriangles;
                    uvs = layer.MeshUV;
                    vertexCount = layer.MeshVertexCount;
                }
                else
                {
                    // Count for TiledMap tiles (several mesh array)
                    for (int t = 0; t < TiledMap.TileSets.Count; t++)
                    {
                        vertices[t] = new List<Vector3>();
                        triangles[t] = new List<int>();
                        uvs[t] = new List<Vector2>();
                    }
                }
            }
            
            // Half a unit: it shifts quad corners so each mesh tile is centred on its grid point,
            // and it insets UV starts by half a pixel.
            float zEpsilon = 0.5f;

            // Start with all data in layer (and tile sets)
            for (int x = 0; x < layer.Width; x++)
            {
                for (int y = 0; y < layer.Height; y++)
                {
                    // Tiles is indexed [x, y]; a null cell is empty and produces nothing.
                    tile = layer.Tiles[x, y];

                    // Create a new mesh
                    if (tile != null)
                    {
                        // Position handed to rules: grid coordinates scaled by the tile factors
                        // and raised by yOri, with z taken from the layer, or 0 on the collision
                        // layer. A tile whose source matches its tileset cell size has a
                        // multiplier of 1.
                        Vector3 tilePosition = new Vector3((tile.Source.width / tile.TileSet.TileWidth) * x * tileWFactor, (tile.Source.height / tile.TileSet.TileHeight) * y * tileHFactor + yOri, (isCollisionLayer) ? 0 : layer.LayerGameObject.transform.position.z);

                        // Without a rule, every tile defaults to MAP and goes into the layer mesh.
                        TileMapState state = TileMapState.MAP;

                        // Get Texture data
                        float tw = ((float)tile.TileSet.TileWidth - ((pixelPerfect) ? 0 : 1)) / tile.TileSet.Texture.width;
                        // Example: 32-pixel tiles on a 256-pixel texture give tw = 0.125 when
                        // pixelPerfect, or 31/256 when not.
                        float th = ((float)tile.TileSet.TileHeight - ((pixelPerfect) ? 0 : 1)) / tile.TileSet.Texture.height;
                        float tx = (tile.Source.x + zEpsilon) / tile.TileSet.Texture.width;
                        // UV start of the tile. v is 1 minus the row fraction, so a row counted
                        // from the texture's top maps to Unity's bottom-up v. Source x 64 on a
                        // 256-wide texture gives tx = 64.5/256.
                        float ty = 1f - ((tile.Source.y + zEpsilon) / tile.TileSet.Texture.height);

                        if (mapRule != null)
                        {
                            // MAP merges the tile into the layer mesh, OBJECT gives it its own
                            // GameObject, and any other value, such as NONE, draws nothing.
                            state = mapRule.ApplyRuleOnTile(TiledMap, tile, tilePosition, layer);
                        }

                        // Only non-collision layers that are not yet built append geometry; cached
                        // layers already hold it.
                        if (state == TileMapState.MAP && !isCollisionLayer && !layer.IsMeshBuild)
                        {
                            // Create a tile with all vertices
                            if (textures.Find(text => text.name == tile.TileSet.Texture.name) == null)
                            {
                                textures.Add(tile.TileSet.Texture);
                            }

                            // The index follows the order in which textures first appear in this
                            // layer, not tileset order, and selects the matching vertex, triangle
                            // and UV lists.
                            int index = textures.IndexOf(tile.TileSet.Texture);

                            // Corners go top-right, bottom-right, top-left, bottom-left in tile
                            // units, each shifted down and left by half a tile.
                            vertices[index].AddRange(new Vector3[] {
                            new Vector3((tile.Source.width / tile.TileSet.TileWidth) * (x + 1) - zEpsilon, (tile.Source.height / tile.TileSet.TileHeight) * (y + 1) - zEpsilon, 0f),
                            new Vector3((tile.Source.width / tile.TileSet.TileWidth) * (x + 1) - zEpsilon, (tile.Source.height / tile.TileSet.TileHeight) * (y) - zEpsilon, 0f),
                            new Vector3((tile.Source.width / tile.TileSet.TileWidth) * (x) - zEpsilon, (tile.Source.height / tile.TileSet.TileHeight) * (y + 1) - zEpsilon, 0f),
                            new Vector3((tile.Source.width / tile.TileSet.TileWidth) * (x) - zEpsilon, (tile.Source.height / tile.TileSet.TileHeight) * (y) - zEpsilon, 0f)
                        });

                            // Two triangles over the four corners just added: 0,1,2 and 2,1,3 for
                            // the first tile, offset by vertexCount for each later tile.
                            triangles[index].AddRange(new int[]
                            {
                        vertexCount[index],     vertexCount[index]+1,   vertexCount[index]+2,
                        vertexCount[index]+2,   vertexCount[index]+1,   vertexCount[index]+3
                            });

                            // Moves the next tile's triangle indices past these four vertices.
                            vertexCount[index] += 4;

                            // Same corner order as the vertices.
                            Vector2[] currentUV = new Vector2[]
                            {
                        new Vector2(tx+tw, ty),
                        new Vector2(tx+tw, ty-th),
                        new Vector2(tx, ty),
                        new Vector2(tx, ty-th)
                            };
                            if ((tile.SpriteEffects & SpriteEffects.FlipDiagonally) == SpriteEffects.FlipDiagonally) {
                                // A diagonal flip swaps the top-right and bottom-left corners. The
                                // flips apply in the order diagonal, horizontal, vertical, each
                                // reordering the result of the one before.
                                currentUV = new Vector2[] { currentUV[3], currentUV[1], currentUV[2], currentUV[0] };
                            }
                            if ((tile.SpriteEffects & SpriteEffects.FlipHorizontally) == SpriteEffects.FlipHorizontally) {
                                // A horizontal flip swaps the left and right pairs of corners.
                                currentUV = new Vector2[] { currentUV[2], currentUV[3], currentUV[0], currentUV[1] };
                            }
                            if ((tile.SpriteEffects & SpriteEffects.FlipVertically) == SpriteEffects.FlipVertically) {
                                // A vertical flip swaps the top and bottom corner on each side.
                                currentUV = new Vector2[] { currentUV[1], currentUV[0], currentUV[3], currentUV[2] };
                            }
                            uvs[index].AddRange(currentUV);
                        }

                        // Create a tile object on screen
                        if (state == TileMapState.OBJECT)
                        {
                            // OBJECT tiles get a standalone quad; on the collision layer the quad
                            // is left without a parent.
                            GameObject currentGo = new GameObject("Tile " + x + ":" + y);
                            if (!isCollisionLayer)
                            {
                                currentGo.transform.parent = layer.LayerGameObject.transform;
                            }
                            // The half-unit shift centres the quad, which runs from 0 to the tile
                            // size, on tilePosition when a tile is one unit wide.
                            currentGo.transform.position = new Vector3(tilePosition.x - zEpsilon, tilePosition.y - zEpsilon, tilePosition.z);

                            MeshFilter meshFilter = currentGo.AddComponent<MeshFilter>();
                            MeshRenderer meshRenderer = currentGo.AddComponent<MeshRenderer>();

                            // Create a mesh
                            Mesh mesh = new Mesh();

                            // Create Mesh vertices
                            List<Vector3> verticesList = new List<Vector3>();

                            // Same corner order as the layer mesh, but measured from the object's
                            // own origin.
                            verticesList.AddRange(new Vector3[] {
                    new Vector3((tile.Source.width / tile.TileSet.TileWidth) , (tile.Source.height / tile.TileSet.TileHeight) , 0f),
                    new Vector3((tile.Source.width / tile.TileSet.TileWidth) , 0f                , 0f),
                    new Vector3(0f                                           , (tile.Source.height / tile.TileSet.TileHeight) , 0f),
                    new Vector3(0f                                           , 0f                , 0f)
                });

                            mesh.vertices = verticesList.ToArray();

                            Vector2[] currentUV = new Vector2[]
                            {
                    new Vector2(tx+tw, ty),
                    new Vector2(tx+tw, ty-th),
                    new Vector2(tx, ty),
                    new Vector2(tx, ty-th)
                            };
                            if ((tile.SpriteEffects & SpriteEffects.FlipDiagonally) == SpriteEffects.FlipDiagonally)
                            {
                                currentUV = new Vector2[] { currentUV[3], currentUV[1], currentUV[2], currentUV[0] };
                            }
                            if ((tile.SpriteEffects & SpriteEffects.FlipHorizontally) == SpriteEffects.FlipHorizontally)
                            {
                                currentUV = new Vector2[] { currentUV[2], currentUV[3], currentUV[0], currentUV[1] };
                            }
                            if ((tile.SpriteEffects & SpriteEffects.FlipVertically) == SpriteEffects.FlipVertically)
                            {
                                currentUV = new Vector2[] { currentUV[1], currentUV[0], currentUV[3], currentUV[2] };
                            }
                            mesh.uv = currentUV;

                            // Same winding as the layer mesh quads.
                            mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };

                            mesh.RecalculateNormals();

                            meshFilter.mesh = mesh;

                            // Apply texture to mesh
                            Material tileMaterial = new Material(defaultMapShader);
                            tileMaterial.mainTexture = tile.TileSet.Texture;
                            meshRenderer.material = tileMaterial;

                            // Apply rule
                            mapRule.ApplyRuleOnTileObject(TiledMap, tile, currentGo, layer);
                        }
                    }
                }
            }


            // After an entire layer, build the mesh (using all tilesets in layer).
            if (!isCollisionLayer)
            {
                // One child object per texture used in the layer, so a layer that draws from two
                // tilesets gets two meshes.
                for (int t = 0; t < textures.Count; t++)
                {
                    GameObject layerObject = new GameObject();
                    layerObject.name = textures[t].name;
                    layerObject.transform.parent = layer.LayerGameObject.transform;
                    layerObject.transform.localPosition = new Vector3(0, 0, 0);

                    Mesh msh = new Mesh();
                    msh.vertices = vertices[t].ToArray();
                    msh.uv = uvs[t].ToArray();
                    msh.triangles = triangles[t].ToArray();
                    msh.RecalculateNormals();

                    layerObject.AddComponent<MeshFilter>();
                    layerObject.GetComponent<MeshFilter>().mesh = msh;

                    List<Material> materialsForLayer = new List<Material>();
                    for (int m = 0; m < TiledMap.materials.Count; m++)
                    {
                        // Materials are matched to the texture by name; every match is attached,
                        // and with no match the renderer gets no material.
                        if (TiledMap.materials[m].mainTexture.name == textures[t].name)
                        {
                            materialsForLayer.Add(TiledMap.materials[m]);
                        }
                    }

                    layerObject.AddComponent<MeshRenderer>();
                    // sharedMaterials assigns the Map's Material instances directly instead of
                    // giving the renderer its own copies.
                    layerObject.GetComponent<MeshRenderer>().sharedMaterials = materialsForLayer.ToArray();

                    // Add shadow
                    if (shadowTiles && layer.GetPropertyAsString("shadow") == "1")
                    {
                        // Add a shadow copy
                        GameObject shadow = (GameObject)GameObject.Instantiate(layerObject);
                        shadow.name = textures[t].name + "_shadow";
                        shadow.transform.parent = layer.LayerGameObject.transform;
                        // The copy sits slightly lower than the original and at a larger z within
                        // the layer.
                        shadow.transform.localPosition = new Vector3(0, -0.046875f, 0.011f);

                        // Change material to shadow
                        List<Material> materialsForShadow = new List<Material>();
                        for (int m = 0; m < TiledMap.materials.Count; m++)
                        {
                            if (TiledMap.materials[m].mainTexture.name == textures[t].name)
                            {
                                // shadowMaterials is read at the same index as the matching entry
                                // in materials, so the two lists must line up.
                                materialsForShadow.Add(TiledMap.shadowMaterials[m]);
                            }
                        }
                        shadow.GetComponent<MeshRenderer>().sharedMaterials = materialsForShadow.ToArray();
                    }
                }
                
                // Store mesh builds
                layer.MeshTextures = textures;
                // Stored on the layer so that a later loadMap reusing this Map from the session
                // rebuilds meshes from these arrays.
                layer.MeshVertices = vertices;
                layer.MeshTriangles = triangles;
                layer.MeshUV = uvs;
                layer.MeshVertexCount = vertexCount;
                layer.IsMeshBuild = true;
            }

            // Rule band
            if (mapRule != null)
            {
                // Called for every layer, including the collision layer, after that layer's
                // objects exist.
                mapRule.ApplyRuleOnLayer(TiledMap, layer, layer.LayerGameObject);
            }
        }

        // Build collider layer
        GameObject previousObject = null;
        // Merge state: previousDepth grows by 0.5 for each tile folded into previousObject's box.
        float previousDepth = 0;
        BoxCollider2D previousCollider = null;
        if (collisionLayer != null)
        {
            for (int x = 0; x < collisionLayer.Width; x++)
            {
                for (int y = 0; y < collisionLayer.Height; y++)
                {
                    Tile tile = collisionLayer.Tiles[x, y];
                    // Create a new collider
                    if (tile != null)
                    {
                        // Tile properties colh, colv, colx and coly give the box size and offset
                        // in tile units.
                        float defaultW = tile.GetPropertyAsFloat("colh");
                        float defaultH = tile.GetPropertyAsFloat("colv");
                        // Offsets are turned into Unity's centre-based offset, with the y offset
                        // negated: colh 0.5 and colx 0 give x -0.25 (the left half); colv 0.5 and
                        // coly 0 give y 0.25 (the top half).
                        float defaultX = tile.GetPropertyAsFloat("colx") - (1.0f - defaultW) / 2.0f;
                        float defaultY = (-1 * tile.GetPropertyAsFloat("coly")) + (1.0f - defaultH) / 2.0f;
						
                        // In map units: the colliders are children of the map object, which is
                        // scaled by the tile factors at the end.
                        Vector3 tilePosition = new Vector3((tile.Source.width / tile.TileSet.TileWidth) * x, (tile.Source.height / tile.TileSet.TileHeight) * y, 0);

                        // Collapse tile if possible
                        if (previousObject != null && previousCollider != null)
                        {
                            // Trace of a run of full boxes: the first sits at y0 with depth 0. The
                            // next tile at y0+1 passes, so the object moves to y0+0.5 with size 2
                            // and depth 0.5. A third at y0+2 matches y0+0.5+0.5+1, which gives
                            // centre y0+1, size 3 and depth 1.
                            if (previousObject.transform.position.y + previousDepth + 1f == tilePosition.y)
                            {
                                if(defaultX == previousCollider.offset.x)
                                {
                                    // Only full-height boxes with the same width and x offset, and
                                    // no y offset, are merged, and only into a run of such boxes.
                                    if(defaultW == previousCollider.size.x &&
                                        defaultH == 1f &&
                                        defaultY == 0f &&
                                        previousCollider.size.y == 1f + previousDepth * 2f &&
                                        previousCollider.offset.y == 0f)
                                    {
                                        previousObject.transform.position = previousObject.transform.position + (Vector3.up * 0.5f);
                                        previousCollider.size = previousCollider.size + Vector2.up;
                                        previousDepth += 0.5f;
                                        // A merged tile creates no object and gets no
                                        // ApplyRuleOnTileObject call.
                                        continue;
                                    }
                                }
                            }
                        }

                        // Create a game object
                        GameObject currentGo = new GameObject("Collider " + x + " " + y);
                        currentGo.transform.parent = collisionLayer.LayerGameObject.transform;
                        currentGo.isStatic = true;
                        currentGo.transform.position = tilePosition;

                        // Add collider
                        BoxCollider2D currentCollider = currentGo.AddComponent<BoxCollider2D>();
                        currentCollider.offset = new Vector2(defaultX, defaultY);
                        currentCollider.size = new Vector2(defaultW, defaultH);

                        // Apply rule
                        mapRule.ApplyRuleOnTileObject(TiledMap, null, currentGo, collisionLayer);

                        // Remember collider
                        previousObject = currentGo;
                        previousCollider = currentCollider;
                        // A newly created box starts a fresh run.
                        previousDepth = 0;
                    }
                }
            }
        }

        // Transform the map to fit GUI
        mapObject.transform.localScale = new Vector3(tileWFactor, tileHFactor, 1f);

        // Apply rule
        Debug.Log("(" + (Time.realtimeSinceStartup - timer) + ") Apply map rule");
        if (mapRule != null)
        {
            // The end rule runs after the map is scaled, so it sees final world positions; the
            // loader is passed because INSTANCE is not set yet.
            mapRule.ApplyRuleOnMapEnd(TiledMap, mapObject, this);
        }
    }


	// Update is called once per frame
	void Update () {
		
	}
}
