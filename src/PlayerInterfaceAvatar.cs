/*
 * Shows the local player's gladiator face while playing and clears it otherwise, loading it from a
 * sliced resource sheet once after each clear.
 */
using UnityEngine.UI;
using System;
using UnityEngine;

public class PlayerInterfaceAvatar : MonoBehaviour
{
    public string tileset = "Sprites/Avatar/Autre/visages";
    public int nbColByRow = 6;

    private Image ImageUI { get; set; }

    void Start()
    {
        ImageUI = GetComponent<Image>();
        ImageUI.sprite = null;
    }

    void Update()
    {
        if (PlayerData.LOCAL_PLAYERDATA == null)
            return;

        PlayerData playerData = PlayerData.LOCAL_PLAYERDATA;

        Gladiator gladiator = (playerData.CurrentGladiator != null) ? playerData.CurrentGladiator.GetComponent<Gladiator>() : null;

        if (GameState.INSTANCE.State != GameStateEnum.PLAYING || PlayerData.LOCAL_PLAYERDATA.PlayerMode != PlayerMode.PLAYING || gladiator == null)
        {
            ImageUI.sprite = null;
            return;
        }

        if (ImageUI.sprite == null)
        {
            Sprite[] visages = Resources.LoadAll<Sprite>(tileset);
            // Rows are colours and columns are faces: VisageId 2 with color 3 and 6 per row gives
            // 1 + 12 = 13.
            int spriteId = gladiator.spriteManager.avatar.GetAvatar(gladiator.spriteManager.color).VisageId - 1 + (gladiator.spriteManager.color - 1) * nbColByRow;
            // Picks the sprite whose name, minus its texture name and an underscore, equals that
            // number. If none matches, the sprite stays null and the lookup repeats next frame.
            Sprite selectedSprite = Array.Find(visages, item => item.name.Replace(item.texture.name + "_", string.Empty).Equals(spriteId.ToString()));

            ImageUI.sprite = selectedSprite;
        }
    }
}
