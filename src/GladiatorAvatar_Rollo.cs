/*
 * Implements IGladiatorAvatar with TShirt and Pantalon paths set and empty Epaule, Chemise and
 * Bandana paths. Only the Tete, Bras and Torse paths vary with ColorId.
 */
using UnityEngine;

public class GladiatorAvatar_Rollo : IGladiatorAvatar
{
    public GladiatorAvatar_Rollo(int colorId)
    {
        // ColorId is stored as given with no range check, and all three color-dependent paths read
        // it.
        this.ColorId = colorId;
    }

    public string Name { get { return "Rollo"; } }

    public int ColorId { get; set; }

    public int VisageId { get { return 2; } }

    public string TeteTileset { get { return "Rollo/A-ROLLO-0" + ColorId.ToString(); } }
    public string BrasTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string TorseTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string EpauleTileset { get { return string.Empty; } }

    public string TShirtTileset { get { return "Autre/C-vet-Tshirt-010"; } }
    public string ChemiseTileset { get { return string.Empty; } }
    public string BandanaTileset { get { return string.Empty; } }
    public string PantalonTileset { get { return "Autre/C-vet-pantalon-05"; } }
    /// <summary>
    /// Layer values match Copper's: Epaule 1, Pantalon 2, TShirt 3, Bandana 4 and Chemise 5.
    /// </summary>
    public int EpauleZPos { get { return 1; } }
    public int PantalonZPos { get { return 2; } }
    public int TShirtZPos { get { return 3; } }
    public int BandanaZPos { get { return 4; } }
    public int ChemiseZPos { get { return 5; } }
}
