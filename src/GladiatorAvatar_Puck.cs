/*
 * Implements IGladiatorAvatar with constant TShirt, Bandana and Pantalon paths and empty Chemise
 * and Epaule paths. The Tete, Bras and Torse paths are recomputed from ColorId on each get.
 */
using UnityEngine;

public class GladiatorAvatar_Puck : IGladiatorAvatar
{
    public GladiatorAvatar_Puck(int colorId)
    {
        this.ColorId = colorId;
    }

    public string Name { get { return "Puck"; } }

    public int ColorId { get; set; }

    public int VisageId { get { return 3; } }

    /// <summary>
    /// A ColorId of 0 yields "Puck/A-PUCK-00". The value is not range-checked, so -1 yields
    /// "Puck/A-PUCK-0-1".
    /// </summary>
    public string TeteTileset { get { return "Puck/A-PUCK-0" + ColorId.ToString(); } }
    public string BrasTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string TorseTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string EpauleTileset { get { return string.Empty; } }

    public string TShirtTileset { get { return "Autre/C-vet-Tshirt-09"; } }
    public string ChemiseTileset { get { return string.Empty; } }
    public string BandanaTileset { get { return "Autre/C-vet-bandana-01"; } }
    public string PantalonTileset { get { return "Autre/C-vet-pantalon-03"; } }
    /// <summary>
    /// Layer values are the same as Kaikurogo's: Epaule 1, TShirt 2, Pantalon 3, Bandana 4 and
    /// Chemise 5.
    /// </summary>
    public int EpauleZPos { get { return 1; } }
    public int PantalonZPos { get { return 3; } }
    public int TShirtZPos { get { return 2; } }
    public int BandanaZPos { get { return 4; } }
    public int ChemiseZPos { get { return 5; } }
}
