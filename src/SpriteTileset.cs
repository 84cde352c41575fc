/*
 * Loads every sprite under the Resources path in tileset and swaps the shown sprite for its
 * counterpart in that set. Update reloads only when tileset changes, using a static per-path
 * cache. LateUpdate can first copy the renderer's sprite to the Image, then looks up the match by
 * name with the texture name stripped and assigns it to both components.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class SpriteTileset : MonoBehaviour
{
    public string tileset;

    public SpriteRenderer Renderer { get; set; }
    public Image ImageUI { get; set; }

    private Sprite[] loadedTileset;
    public bool DuplicateRenderToImageUI = false;

    private string memoTileset = string.Empty;
    private Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Shared by all instances and keyed by path; entries are never removed.
    /// </summary>
    private static Dictionary<string, Sprite[]> SpriteTilesetCache = new Dictionary<string, Sprite[]>();

    public bool useCache = true;

    void Awake()
    {
        Renderer = GetComponent<SpriteRenderer>();
        ImageUI = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // memoTileset detects a changed path; the per-name matches are cleared because they point
        // into the previous set.
        if (tileset != null && tileset.Length > 0 && !tileset.Equals(memoTileset))
        {
            memoTileset = tileset;
            loadedSprites.Clear();

            try
            {
                if (useCache && SpriteTilesetCache.ContainsKey(tileset))
                {
                    loadedTileset = SpriteTilesetCache[tileset];
                }
                else
                {
                    loadedTileset = Resources.LoadAll<Sprite>(tileset);
                    if (useCache)
                    {
                        SpriteTilesetCache.Add(tileset, loadedTileset);
                    }
                }
            }
            catch
            {
                // A failed load leaves loadedTileset null, which makes LateUpdate skip the swap.
                loadedTileset = null;
            }
        }
    }

    void LateUpdate()
    {
        if (Renderer != null && ImageUI != null && DuplicateRenderToImageUI && Renderer.sprite != ImageUI.sprite)
        {
            ImageUI.sprite = Renderer.sprite;
        }

        if (loadedTileset == null)
        {
            return;
        }

        if (Renderer == null || Renderer.sprite == null)
        {
            if (ImageUI == null || ImageUI.sprite == null)
            {
                return;
            }
        }

        string currentSpriteName = this.Renderer != null && Renderer.sprite != null ? Renderer.sprite.name : ImageUI.sprite.name;

        // Matches by name with each texture's name removed: a sprite "heroA_3" on texture "heroA"
        // matches "heroB_3" on texture "heroB", both giving "_3". Each result is stored per name,
        // including misses.
        var spr = loadedSprites.ContainsKey(currentSpriteName) ? loadedSprites[currentSpriteName] : loadedSprites[currentSpriteName] = loadedTileset.FirstOrDefault(item => item.name.Replace(item.texture.name, string.Empty)
               .Equals(currentSpriteName.Replace(this.Renderer != null && Renderer.sprite != null ? Renderer.sprite.texture.name : ImageUI.sprite.texture.name, string.Empty)));

        // After a swap the next frame sees the new sprite's name, which is looked up and matched
        // in the same way.
        if (spr)
        {
            if (this.Renderer != null)
            {
                Renderer.sprite = spr;
            }
            if (this.ImageUI != null)
            {
                ImageUI.sprite = spr;
            }
        }
    }
}
