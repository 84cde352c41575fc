using UnityEngine;
using System;

/// <summary>
/// One row of GameData.powerupGameDatas: the icon shown for a power-up type.
/// </summary>
[Serializable]
public class PowerupGameData
{
    public PowerUpEnum powerType;
    public Sprite icon;
}
