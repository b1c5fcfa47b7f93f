/*
 * Holds serializable game data. An Ability entry has an icon, a modifier, a name, a cooldown and a
 * size. The GameSettings asset holds the default credits, tech and crystals, plus the units,
 * towers, abilities and level names. GameSettingsMenu is a scene component that only references
 * such an asset.
 */
using UnityEngine;

[System.Serializable]
public class Ability
{
    public Sprite
        AbilityIcon;

    [Header("Modifiers")]
    public AbilityAttribute
    AbilityAttribute;

    [Header("UI Display")]
    public string
        AbilityName = "NAME";

    [Header("Values")]
    public float
        Cooldown = 1,
        AbilitySize = 10;


    /// <summary>
    /// A newly created entry gets a placeholder name and a modifier duration of 10.
    /// </summary>
    public Ability()
    {
        AbilityName = "New Ability";
        AbilityAttribute.Duration = 10;
    }
}

[System.Serializable]
public class GameSettings : ScriptableObject
{

    public int DefaultCredits;
    public int DefaultTech;
    public int DefaultCrystals;

    public Unit[] Units;
    
    public Tower[] Towers;

    public Ability[] Abilities;
    
    public string[] Levels;
}

public class GameSettingsMenu : MonoBehaviour
{
    public GameSettings gameSettings;
}
