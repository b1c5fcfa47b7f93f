/*
 * Applies an AbilityAttribute modifier to units inside a trigger sphere and removes it when they
 * leave. Awake makes the collider a trigger and the rigidbody kinematic, so overlaps are reported
 * without the physics engine moving the object. Initialize must run before any trigger event,
 * because both handlers read the ability's AffectedLayer. The list records each collider that
 * entered, which lets RemoveAllUnit take the modifier off every unit still inside.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class ActiveAbility : StandardUI
{
    private SphereCollider spCollider;
    private AbilityAttribute ability;
    private List<Collider> unitInAbility = new List<Collider>();

    void Awake()
    {
        spCollider = GetComponent<SphereCollider>();
        spCollider.isTrigger = true;
        GetComponent<Rigidbody>().isKinematic = true;
    }

    public SphereCollider Initialize(AbilityAttribute ability)
    {
        this.ability = ability;

        return spCollider;
    }

    void OnTriggerEnter(Collider other)
    {
        // if object is part of affected layer, update
        int oLayer = 1 << other.gameObject.layer;
        // The mask test turns the layer number into a bit. An object on layer 8 gives 1 << 8 = 256
        // and passes only if bit 8 is set in AffectedLayer.
        if ((oLayer & ability.AffectedLayer.value) != 0)
        {
            Collectable _collect = other.GetComponent<Collectable>();
            // A Collectable that the player has not collected is ignored. Objects on the layer
            // without a Collectable are always added.
            if (_collect != null && !_collect.PlayerCollected)
            {return;}
            AddUnit(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        // if object is part of affected layer, update
        int oLayer = 1 << other.gameObject.layer;
        if ((oLayer & ability.AffectedLayer.value) != 0)
        {
            RemoveUnit(other);
        }
    }

    public void RemoveAllUnit()
    {
        // The loop ends because RemoveUnit always finds element 0 in the list and removes it.
        while (unitInAbility.Count != 0)
        {
            RemoveUnit(unitInAbility[0]);
        }
    }

    private void AddUnit(Collider other)
    {
        unitInAbility.Add(other);
        BaseUnit baseU = other.GetComponent<BaseUnit>();

        if (baseU != null)
        {
            baseU.AddModifier(ability);

            // Removing the delegate before adding it means a unit that was already registered once
            // is not added a second time.
            GameManager.instance.activeUnits -= baseU.ActiveUnit;
            GameManager.instance.activeUnits += baseU.ActiveUnit;
        }
    }

    private void RemoveUnit(Collider other)
    {
        if (unitInAbility.Contains(other))
        {
            unitInAbility.Remove(other);
        }

        // A destroyed collider compares equal to null in Unity, so its list entry is dropped but
        // no modifier removal is attempted on it.
        if (other != null)
        {
            BaseUnit baseU = other.GetComponent<BaseUnit>();

            if (baseU != null)
            {
                baseU.RemoveModifier(ability);
            }
        }
    }
}
