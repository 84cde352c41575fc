/*
 * Four menu sound keys with explicit values 0 through 3.
 */
using UnityEngine;

public enum SoundsMenu_Enum {

  SWITCH = 0, FORWARD = 1, BACK = 2, OVER = 3
}
