/*
 * Supplies fixed tileset paths and layer order values for one avatar through IGladiatorAvatar.
 * Only the Tete, Bras and Torse paths depend on ColorId, so reassigning ColorId changes those
 * three paths on their next read.
 */
using UnityEngine;

public class GladiatorAvatar_Copper : IGladiatorAvatar
{
    public GladiatorAvatar_Copper(int colorId)
    {
        this.ColorId = colorId;
    }

    public string Name { get { return "Copper"; } }

    public int ColorId { get; set; }

    public int VisageId { get { return 6; } }

    /// <summary>
    /// Appends "0" and then the decimal ColorId, so 3 gives "Copper/A-COPPER-03" and 12 gives
    /// "Copper/A-COPPER-012".
    /// </summary>
    public string TeteTileset { get { return "Copper/A-COPPER-0" + ColorId.ToString(); } }
    public string BrasTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string TorseTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    /// <summary>
    /// An empty string marks a layer that this avatar does not set.
    /// </summary>
    public string EpauleTileset { get { return string.Empty; } }

    public string TShirtTileset { get { return string.Empty; } }
    public string ChemiseTileset{ get { return "Autre/C-vet-chemise-09"; } }
    public string BandanaTileset { get { return string.Empty; } }
    public string PantalonTileset{ get { return "Autre/C-vet-pantalon-06"; } }

    public int EpauleZPos { get { return 1; } }
    public int PantalonZPos { get { return 2; } }
    public int TShirtZPos { get { return 3; } }
    public int BandanaZPos { get { return 4; } }
    public int ChemiseZPos { get { return 5; } }

}
