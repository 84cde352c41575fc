/*
 * Draws a heat cursor for the local gladiator's weapon at the mouse and fades a separate hit
 * marker. Each frame Update reads the heat fraction and burning flag, picks a sprite from one of
 * two arrays, and sets the tint and blink alpha, then advances the hit fade that ShowHit restarts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmeChauffeUI : MonoBehaviour
{
    public Sprite[] sprites;
    public Sprite[] spritesCooldown;
    public float[] freqs; // Clignotement si chauffe (pourcentage de la chauffe total)
    private Sprite[] cachedSprites;
    public Image hit;
    public float hitAlphaSpeed = 0.5f;
    /// <summary>
    /// hitT runs from 0 to 1 and starts at 1, so the hit marker stays invisible until ShowHit is
    /// called.
    /// </summary>
    float hitT = 1f;

    void Start()
    {
    }

    void Update()
    {
        transform.position = Input.mousePosition;

        Gladiator gladiator = (PlayerData.LOCAL_PLAYERDATA != null && PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null) ? PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>() : null;
        float uiChauffePourc = gladiator != null ? gladiator.currentBurnPourc : 0f;
        bool isBurning = gladiator != null && gladiator.WeaponPrimary != null && gladiator.weaponIsBurning;
        cachedSprites = (!isBurning) ? sprites : spritesCooldown;
        float inter = 1f / cachedSprites.Length;
        // With 4 sprites inter is 0.25, so a heat of 0.6 gives floor(2.4) = 2; a heat of 1.0 gives
        // 4, which the next line clamps to the last sprite.
        int stepSprite = (int)Mathf.Floor(uiChauffePourc / inter);
        Sprite currentSprite = stepSprite < cachedSprites.Length ? cachedSprites[stepSprite] : cachedSprites[cachedSprites.Length - 1];
        Image image = GetComponent<Image>();
        // If the weapon is not heated, hide the cursor
        if (uiChauffePourc <= 0.001f && !isBurning)
        {
            image.enabled = false;
        }
        else
        {
            image.enabled = true;
            image.sprite = currentSprite;
            image.color = (!isBurning) ? Color.white : Color.red;

            if (!isBurning)
            {
                // With 4 entries and heat 0.6 the index is ceil(2.4) = 3, so alpha toggles between
                // 1 and 0.5 every freqs[3] seconds. An index past the end uses the last period,
                // and a period of zero or less leaves alpha at 1.
                int clignotementIndice = Mathf.CeilToInt(freqs.Length * uiChauffePourc);
                float alpha = 1;
                if (clignotementIndice >= freqs.Length)
                {
                    alpha = (((int)(Time.time / freqs[freqs.Length - 1]) % 2) != 0) ? 0.5f : 1;
                }
                else if (freqs[clignotementIndice] > 0)
                {
                    alpha = (((int)(Time.time / freqs[clignotementIndice]) % 2) != 0) ? 0.5f : 1;
                }

                image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            }
        }

        // The marker fades from full alpha to zero over hitAlphaSpeed seconds, eased by
        // SmoothStep.
        hitT += Time.deltaTime / hitAlphaSpeed;
        hitT = hitT > 1 ? 1 : hitT;
        hit.color = new Color(hit.color.r, hit.color.g, hit.color.b, Mathf.SmoothStep(1, 0, hitT));
    }

    public void ShowHit()
    {
        hitT = 0;
    }
}
