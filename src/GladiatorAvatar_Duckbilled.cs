/*
 * Implements IGladiatorAvatar with constant values, except for the three ColorId-based paths,
 * which are rebuilt from the current ColorId on every read.
 */
using UnityEngine;

public class GladiatorAvatar_Duckbilled : IGladiatorAvatar
{
    public GladiatorAvatar_Duckbilled(int colorId)
    {
        this.ColorId = colorId;
    }

    public string Name { get { return "Duckbilled"; } }

    public int ColorId { get; set; }

    public int VisageId { get { return 5; } }

    public string TeteTileset { get { return "Duckbilled/A-DUCKBILLED-0" + ColorId.ToString(); } }
    /// <summary>
    /// Bras and Torse return the same path; for example, ColorId 2 gives "Autre/B-torse-bras-02"
    /// for both.
    /// </summary>
    public string BrasTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string TorseTileset { get { return "Autre/B-torse-bras-0" + ColorId.ToString(); } }
    public string EpauleTileset { get { return string.Empty; } }

    public string TShirtTileset { get { return "Autre/C-vet-Tshirt-03"; } }
    public string ChemiseTileset { get { return "Autre/C-vet-chemise-011"; } }
    public string BandanaTileset { get { return string.Empty; } }
    public string PantalonTileset { get { return "Autre/C-vet-pantalon-02"; } }


    /// <summary>
    /// The Z values are declared in a different order from the interface and run from Bandana at 1
    /// to Epaule at 5, with each layer getting a distinct value.
    /// </summary>
    public int BandanaZPos { get { return 1; } }
    public int TShirtZPos { get { return 2; } }
    public int ChemiseZPos { get { return 3; } }
    public int PantalonZPos { get { return 4; } }
    public int EpauleZPos { get { return 5; } }
}
