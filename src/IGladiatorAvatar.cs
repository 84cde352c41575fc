/*
 * Declares what each avatar exposes: a name, a settable ColorId, a VisageId, eight tileset path
 * strings and five integer Z positions for layers.
 */
using UnityEngine;

public interface IGladiatorAvatar
{
    string Name { get; }

    int ColorId { get; set; }

    int VisageId { get; }

    string TeteTileset { get; }
    string BrasTileset { get; }
    string TorseTileset { get; }
    string EpauleTileset { get; }

    string TShirtTileset { get; }
    string ChemiseTileset { get; }
    string BandanaTileset { get; }
    string PantalonTileset { get; }

    int EpauleZPos { get; }
    int PantalonZPos { get; }
    int TShirtZPos { get; }
    int BandanaZPos { get; }
    int ChemiseZPos { get; }
}
