/*
 * Describes one fixed avatar look as a set of tileset paths plus a draw order for its clothing
 * layers. Only the head, arm and torso paths depend on ColorId. The other layers always return the
 * same path or an empty string.
 */
using UnityEngine;

public class GladiatorAvatar_Charlyken : IGladiatorAvatar
{
    public GladiatorAvatar_Charlyken(int colorId)
    {
        this.ColorId = colorId;
    }

    public string Name
    {
        get
        {
            return "Charlyken";
        }
    }

    public int ColorId
    {
        get;
        set;
    }

    public int VisageId
    {
        get
        {
            return 1;
        }
    }

    public string TeteTileset
    {
        get
        {
            // ColorId is appended as-is after a literal "-0", so a ColorId of 3 yields
            // "Charlyken/A-CHARLYKEN-03".
            return "Charlyken/A-CHARLYKEN-0" + this.ColorId;
        }
    }

    

    public string BrasTileset
    {
        get
        {
            // The arm layer and the torso layer return the same colour-dependent tileset path.
            return "Autre/B-torse-bras-0" + this.ColorId;
        }
    }

    public string TorseTileset
    {
        get
        {
            return "Autre/B-torse-bras-0" + this.ColorId;
        }
    }

    public string EpauleTileset
    {
        get
        {
            return "Autre/C-vet-epaule-05";
        }
    }

    public string TShirtTileset
    {
        get
        {
            return "Autre/C-vet-Tshirt-05";
        }
    }

    public string ChemiseTileset
    {
        get
        {
            // Both the shirt and the bandana layers return an empty path for this avatar.
            return string.Empty;
        }
    }

    public string BandanaTileset
    {
        get
        {
            return string.Empty;
        }
    }

    public string PantalonTileset
    {
        get
        {
            return "Autre/C-vet-pantalon-01";
        }
    }

    // Starts at 1
    public int TShirtZPos
    {
        // The five Z positions run from 1 to 5 in this order: T-shirt, shoulder, shirt, trousers,
        // bandana.
        get
        {
            return 1;
        }
    }

    public int EpauleZPos
    {
        get
        {
            return 2;
        }
    }

    public int ChemiseZPos
    {
        get
        {
            return 3;
        }
    }

    public int PantalonZPos
    {
        get
        {
            return 4;
        }
    }

    public int BandanaZPos
    {
        get
        {
            return 5;
        }
    }
}
