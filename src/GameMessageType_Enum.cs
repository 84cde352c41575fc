/*
 * Two game message kinds: NORMAL is 0 and DEAD is 1.
 */
using UnityEngine;

public enum GameMessageType_Enum {
    NORMAL,
    DEAD,
}
