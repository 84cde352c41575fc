/*
 * Serializable weapon data: name, WeaponEnum type, audio clip, holding and icon sprites, and
 * pitch.
 */
using UnityEngine;
using System;

[Serializable]
public class WeaponGameData
{
    public string name;
    public WeaponEnum weaponType;

    [Header("Audio")]
    //audio
    public AudioClip clip;

    [Header("Sprite")]
    public Sprite holding;
    public Sprite icon;
    public float pitch = 1;
}
