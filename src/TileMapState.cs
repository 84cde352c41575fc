/*
 * Three tile-map states, MAP, OBJECT and NONE, numbered 0 to 2.
 */
using UnityEngine;

public enum TileMapState
{
    MAP,
    OBJECT,
    NONE
}
