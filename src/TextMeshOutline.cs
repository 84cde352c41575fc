/*
 * Outlines a TextMesh by creating eight child TextMesh copies at Start. Every LateUpdate it copies
 * the parent's text settings onto each copy and places it pixelSize screen pixels away in one of
 * eight directions. Children are walked by index and GetOffset maps each index to a direction, so
 * the child index alone decides where each copy sits. Every child of this object is treated as an
 * outline, so each child must carry a TextMesh and a MeshRenderer. The outline alpha is derived
 * from the parent text's alpha on every frame.
 */
using UnityEngine;

public class TextMeshOutline : MonoBehaviour
{
    private TextMesh textMesh;
    private MeshRenderer meshRenderer;
    /// <summary>
    /// Screen-space distance in pixels between the text and each outline copy; it scales
    /// GetOffset's unit vector.
    /// </summary>
    public float pixelSize = 1.0f;
    /// <summary>
    /// Its alpha is overwritten every LateUpdate, so only the RGB set in the inspector lasts.
    /// </summary>
    public Color outlineColor = Color.black;

    // Use this for initialization
    void Start ()
    {
        // This object needs both a TextMesh and a MeshRenderer, because their settings are the
        // source copied to the outlines.
        textMesh = GetComponent<TextMesh>();
        meshRenderer = GetComponent<MeshRenderer>();
        
        for (int i = 0; i < 8; ++i) // 8 fois pour 8 pixels autour du pixel principal.
        {
            // Passing typeof(TextMesh) adds that component at creation, and Unity adds the
            // MeshRenderer that TextMesh requires, which is fetched just below.
            GameObject outline = new GameObject("outline", typeof(TextMesh));
            outline.transform.parent = this.transform;
            outline.transform.localScale = new Vector3(1f, 1f, 1f);
            MeshRenderer outlineRenderer = outline.GetComponent<MeshRenderer>();
            // Each outline gets its own copy of the parent's material, so later edits to one
            // material do not alter the others.
            outlineRenderer.material = new Material(meshRenderer.material);
            outlineRenderer.receiveShadows = false;
            outlineRenderer.sortingLayerID = meshRenderer.sortingLayerID;
            outlineRenderer.sortingLayerName = meshRenderer.sortingLayerName;
        }
    }
	
	void LateUpdate ()
    {
        // The parent's screen point is computed once, each outline is offset from it in pixels and
        // converted back to world space, so the outline keeps a fixed pixel width at any camera
        // distance.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        // Squaring the alpha makes the outline fade faster than the text: a text alpha of 0.5
        // gives an outline alpha of 0.25.
        outlineColor.a = textMesh.color.a * textMesh.color.a;
        
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            TextMesh outlineText = this.transform.GetChild(i).GetComponent<TextMesh>();
            
            // Each property is assigned only when it differs from the parent's, which skips
            // redundant writes on every frame.
            if (outlineText.color != this.outlineColor)
            {
                outlineText.color = this.outlineColor;
            }

            if (outlineText.text != textMesh.text)
            {
                outlineText.text = textMesh.text;
            }
            if (outlineText.alignment != textMesh.alignment)
            {
                outlineText.alignment = textMesh.alignment;
            }
            if (outlineText.anchor != textMesh.anchor)
            {
                outlineText.anchor = textMesh.anchor;
            }
            if (outlineText.characterSize != textMesh.characterSize)
            {
                outlineText.characterSize = textMesh.characterSize;
            }
            if (outlineText.font != textMesh.font)
            {
                outlineText.font = textMesh.font;
            }
            if (outlineText.fontSize != textMesh.fontSize)
            {
                outlineText.fontSize = textMesh.fontSize;
            }
            if (outlineText.fontStyle != textMesh.fontStyle)
            {
                outlineText.fontStyle = textMesh.fontStyle;
            }
            if (outlineText.richText != textMesh.richText)
            {
                outlineText.richText = textMesh.richText;
            }
            if (outlineText.tabSize != textMesh.tabSize)
            {
                outlineText.tabSize = textMesh.tabSize;
            }
            if (outlineText.lineSpacing != textMesh.lineSpacing)
            {
                outlineText.lineSpacing = textMesh.lineSpacing;
            }
            if (outlineText.offsetZ != textMesh.offsetZ)
            {
                outlineText.offsetZ = textMesh.offsetZ;
            }
            
            // Example: child 3 gets (1, -1, 0) times a pixelSize of 1, which is one pixel right
            // and one pixel down from the text's screen point.
            Vector3 offset = GetOffset(i) * pixelSize;
            // screenPoint keeps the depth z returned by WorldToScreenPoint, so the outline is
            // placed at the same camera depth as the text.
            Vector3 newWorldPos = Camera.main.ScreenToWorldPoint(screenPoint + offset);
            outlineText.transform.position = newWorldPos;

            MeshRenderer outlineRenderer = this.transform.GetChild(i).GetComponent<MeshRenderer>();
            // The sorting layer is synced again each frame so that the outlines follow the parent
            // if its layer changes.
            outlineRenderer.sortingLayerID = meshRenderer.sortingLayerID;
            outlineRenderer.sortingLayerName = meshRenderer.sortingLayerName;
        }
    }

    /// <summary>
    /// Maps an index to one of the eight neighbours, clockwise from up. The i % 8 step wraps
    /// indices above 7, and the zero vector is returned only for negative i.
    /// </summary>
    Vector3 GetOffset(int i)
    {
        switch (i % 8)
        {
            case 0:
            return new Vector3(0f, 1f, 0f);

            case 1:
            return new Vector3(1f, 1f, 0f);

            case 2:
            return new Vector3(1f, 0f, 0f);

            case 3:
            return new Vector3(1f, -1f, 0f);

            case 4:
            return new Vector3(0f, -1f, 0f);

            case 5:
            return new Vector3(-1f, -1f, 0f);

            case 6:
            return new Vector3(-1f, 0f, 0f);

            case 7:
            return new Vector3(-1f, 1f, 0f);
        }

        return Vector3.zero;
    }
}
