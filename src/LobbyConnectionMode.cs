/*
 * Three lobby connection modes, NONE, SERVER and CLIENT, numbered 0 to 2.
 */
using UnityEngine;

public enum LobbyConnectionMode
{
  NONE,
  SERVER,
  CLIENT
}
