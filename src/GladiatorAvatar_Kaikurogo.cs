/*
 * Implements IGladiatorAvatar with only the Pantalon clothing path set and the other clothing and
 * Epaule paths left as empty strings. The Tete, Bras and Torse paths follow the current ColorId.
 */
using UnityEngine;

public class GladiatorAvatar_Kaikurogo : IGladiatorAvatar
{
    public GladiatorAvatar_Kaikurogo(int colorId)
    {
        this.ColorId = colorId;
    }

    public string Name { get { return "Kaikurogo"; } }

    public int ColorId { get; set; }

    public int VisageId { get { return 4; } }

    /// <summary>
    /// ColorId 7 yields "Kaikurogo/A-KAIKUROGO-07". Because the literal "0" is always inserted,
    /// two-digit ids produce three digits.
    /// </summary>
    public string TeteTileset { get { return "Kaikurogo/A-KAIKUROGO-0" + ColorId.ToString(); } }
    public string BrasTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string TorseTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string EpauleTileset { get { return string.Empty; } }

    public string TShirtTileset { get { return string.Empty; } }
    public string ChemiseTileset { get { return string.Empty; } }
    public string BandanaTileset { get { return string.Empty; } }
    public string PantalonTileset { get { return "Autre/C-vet-pantalon-04"; } }
    /// <summary>
    /// Each of the layer values 1 to 5 is used once, with TShirt at 2 and Pantalon at 3.
    /// </summary>
    public int EpauleZPos { get { return 1; } }
    public int PantalonZPos { get { return 3; } }
    public int TShirtZPos { get { return 2; } }
    public int BandanaZPos { get { return 4; } }
    public int ChemiseZPos { get { return 5; } }
}
