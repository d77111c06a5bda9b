using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Background, fog, lighting and costumes for the character bust shot, applied by SetupShot.
/// </summary>
[CreateAssetMenu(menuName = "Ralrania/Ralrania Shot Properties")]
public class RalraniaShotProperties : ScriptableObject
{
    public Sprite background;
    public bool showFog;
    public Color topLighting = Color.white;
    public Color bottomLighting = Color.white;
    public float darkenAmount;
    public List<BustOverride> bustOverrides = new List<BustOverride>();
}
