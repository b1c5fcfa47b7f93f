using UnityEngine;

/// <summary>
/// What an ability does to the units inside its field. A struct, so Ability's constructor can set
/// Duration on the default value, and UIManager and BaseUnit key dictionaries by its value.
/// </summary>
[System.Serializable]
public struct AbilityAttribute
{
    public LayerMask AffectedLayer;
    public float Duration;
    public Vector2 AbilitySize;
    public GameObject ActiveAbilityUI;
    public GameObject AbilityCollectable;

    [Header("Modifiers")]
    public float AttackMultiplier;
    public float AttackRangeMultiplier;
    public float FirerateMutilpier;
    public float DefenceMultiplier;
    public float AvoidanceMultiplier;

    [Header("Per second")]
    public float HealAmount;
    public float DamageAmount;
}
