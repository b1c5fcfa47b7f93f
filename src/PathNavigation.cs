/*
 * Moves a column of unit slots along a chain of path nodes. Each slot is an empty pointer
 * transform that walks the PathTravelled points of its current node, and units are parented to the
 * pointers so they ride along. Initialize builds the slots and places the starting units.
 * FixedUpdate, in Play mode only, advances the slots and the node chain, and also drives units
 * that are catching up. ShiftUnitUp detaches the units behind a lost unit and queues them.
 * ReplaceUnit moves those queued units until they reach the slot ahead, then reparents them.
 * Initialize must run before FixedUpdate, because it creates navAgents.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathNavigation : MonoBehaviour
{
    /// <summary>
    /// Holds one slot's path state: its pointer transform, the unit it holds, the node whose
    /// PathTravelled list it follows, the index of its current target point in that list, and
    /// whether it arrived this tick.
    /// </summary>
    [System.Serializable]
    private class PathNavAgent
    {
        public Transform transform;

        public Unit unit;

        public Node CurrentNode;
        public Vector3 TargetPosition;

        public int PathIndex;
        public bool ReachedPos;

        /// <summary>
        /// Copies every field. Transform, node and unit are references and are shared with the
        /// source.
        /// </summary>
        public PathNavAgent(PathNavAgent agent)
        {
            transform = agent.transform;
            CurrentNode = agent.CurrentNode;
            TargetPosition = agent.TargetPosition;
            unit = agent.unit;
            PathIndex = agent.PathIndex;
            ReachedPos = agent.ReachedPos;
        }

        public PathNavAgent(Transform transform, Node CurrentNode, Vector3 TargetPosition)
        {
            this.transform = transform;
            this.CurrentNode = CurrentNode;
            this.TargetPosition = TargetPosition;
            unit = null;
            PathIndex = 0;
            ReachedPos = false;
        }
    }

    /// <summary>
    /// Slot 0 is the front of the column, and each higher index sits further back.
    /// </summary>
    private PathNavAgent[] navAgents;
    /// <summary>
    /// Describes a detached unit driving itself toward a slot. originalSlotIndex starts one above
    /// the target, because ShiftUnitUp moves a unit from slot j to slot j-1. Later shifts lower
    /// only targetSlotIndex, so the difference counts how many slots the unit has fallen behind.
    /// </summary>
    [System.Serializable]
    private class ReplaceAgent
    {
        public int targetSlotIndex;
        public int originalSlotIndex;
        public PathNavAgent navAgent;
    
        public ReplaceAgent(int slotIndex, PathNavAgent navAgent)
        {
            this.targetSlotIndex = slotIndex;
            this.navAgent = navAgent;
            this.originalSlotIndex = slotIndex + 1;
        }
    }

    public float
        MovementSpeed = 2,
        RotationSpeed = 10,
        ReplaceSpeedMulti = 2;

    private List<ReplaceAgent> replaceAgent = new List<ReplaceAgent>();

    private Node
        currentNode,
        targetNode;

    private GameManager gameManager;
    private PathManager pathManager;
    public static PathNavigation instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The slot count comes from gameManager.UnitSlot. Each slot is placed before it is parented,
    /// and parenting keeps world positions.
    /// </summary>
    public void Initialize(UnitSetup[] startingUnits)
    {
        gameManager = GameManager.instance;
        pathManager = PathManager.instance;
        currentNode = pathManager.CurrentNode;
        targetNode = currentNode;

        GameObject Units = new GameObject("Units");

        navAgents = new PathNavAgent[gameManager.UnitSlot];
        for (int i = 0; i < gameManager.UnitSlot; i++)
        {
            GameObject pointer = new GameObject("Slot " + (i + 1));
            navAgents[i] = new PathNavAgent(pointer.transform, targetNode, targetNode.PathPositions[0]);

            if (i == 0)
            {
                Units.transform.position = currentNode.transform.position;
                // Slot 0 starts 0.1 behind the node along world -Z. Each later slot sits
                // UnitSpacing further back; with spacing 1.5, slot 2 ends 3.1 behind.
                navAgents[i].transform.position = currentNode.transform.position - 0.1f * Vector3.forward;

                if (gameManager.ActiveRange != null)
                {
                    GameObject obj = Instantiate(gameManager.ActiveRange);
                    obj.GetComponent<ActiveRange>().Initialize(pointer.transform, gameManager.ActiveRangeDistance);
                }
            }
            else
            {
                Vector3 temp = navAgents[i - 1].transform.position;
                temp -= gameManager.UnitSpacing * Vector3.forward;
                navAgents[i].transform.position = temp;
            }

            // Slots past the end of startingUnits stay empty. A StartingHP of 0 or less keeps the
            // prefab's HP, and MustBeKeptAlive forces IsSellable to false.
            if (startingUnits.Length > i && startingUnits[i].StartingUnit != null)
            {
                Unit unit = CreateUnit(startingUnits[i].StartingUnit, i);
                
                if (startingUnits[i].StartingHP > 0)
                {
                    unit.HP = startingUnits[i].StartingHP;
                }
                unit.UpgradeLevel = startingUnits[i].StartingUpgradeLevel;
                unit.IsSellable = startingUnits[i].MustBeKeptAlive ?
                    false : startingUnits[i].IsSellable;
                unit.MustBeKeptAlive = startingUnits[i].MustBeKeptAlive;

            }

            navAgents[i].transform.parent = Units.transform;
        }

        // Rotating the parent, whose origin is the node, swings the whole column from -Z to face
        // the next node. This requires currentNode.NextNode to exist.
        Units.transform.rotation = Quaternion.LookRotation(currentNode.NextNode.transform.position - currentNode.transform.position);
    }

    /// <summary>
    /// The unit is instantiated at the slot's pose and parented to the pointer so it follows it.
    /// Any unit already referenced by that slot is overwritten.
    /// </summary>
    public Unit CreateUnit(Unit newUnit, int index)
    {
        Unit unit = Instantiate(newUnit, navAgents[index].transform.position, navAgents[index].transform.rotation);
        unit.transform.parent = navAgents[index].transform;
        navAgents[index].unit = unit;
        unit.Initialize(true);

        return unit;
    }

    void FixedUpdate()
    {
        if (Global.currentMode != GameMode.Play)
        { return; }

        // The column advances only while the lead pointer has a child unit. Detached units keep
        // moving regardless.
        if (navAgents[0].transform.childCount != 0)
        {
            MoveUnit();
        }

        ReplaceUnit();
    }

    /// <summary>
    /// Each slot steps toward its target by MovementSpeed * fixedDeltaTime, capped at the remaining
    /// distance so it never overshoots. At speed 2 and 0.02 s per tick that is a step of 0.04. When
    /// targetNode is null, every slot stays where it is.
    /// </summary>
    private void MoveUnit()
    {
        if (targetNode == null)
        {
            return;
        }

        for (int i = 0; i < navAgents.Length; i++)
        {
            Transform _transform = navAgents[i].transform;

            float TargetDistance = Vector3.Distance(navAgents[i].TargetPosition, _transform.position);
            // Arrival is counted within 0.1 * MovementSpeed of the target, which is 0.2 at speed
            // 2, so faster columns arrive earlier.
            if (TargetDistance < 0.1f * MovementSpeed)
            {
                navAgents[i].ReachedPos = true;
            }

            //Rotate
            Quaternion CenteredRotation = Quaternion.LookRotation(navAgents[i].TargetPosition - _transform.position);
            // The turn limit is in degrees per tick: 10 * 0.02 * 10 = 2 degrees.
            _transform.rotation = Quaternion.RotateTowards(_transform.rotation, CenteredRotation, RotationSpeed * Time.fixedDeltaTime * 10);

            //Movement
            Vector3 positionToTravel = (navAgents[i].TargetPosition - _transform.position).normalized;
            _transform.Translate(positionToTravel * Mathf.Min(TargetDistance, (MovementSpeed * Time.fixedDeltaTime)), Space.World);
        }

        // The lead slot arriving at point 0 of its node means it has entered that node's path. The
        // node is then marked travelled toward NextNode, and it is hidden unless it loops, in
        // which case PathManager records it. After that the target moves one node ahead.
        if (navAgents[0].ReachedPos && navAgents[0].PathIndex == 0)
        {
            //remove travel path and set next node to travel
            currentNode.NodeTravelled = currentNode.NextNode;

            if (!currentNode.IsLoop)
            {
                currentNode.gameObject.SetActive(false);
            }
            else
            {
                pathManager.AddLoopNode(currentNode);
            }

            // Set next node as target
            targetNode = targetNode.NextNode;

            // if not final node, proceed
            if (targetNode != null)
            {
                currentNode = targetNode;
                pathManager.CurrentNode = currentNode;
            }
        }

        // The second pass sends each slot that arrived to its next point. After a node's last
        // point, the slot moves to that node's NodeTravelled if one is set and starts again at
        // index 0.
        for (int i = 0; i < navAgents.Length; i++)
        {
            if (navAgents[i].ReachedPos)
            {
                navAgents[i].ReachedPos = false;

                if (navAgents[i].CurrentNode.PathTravelled.Count == navAgents[i].PathIndex + 1)
                {
                    // The lead slot refills the current node's PathTravelled from PathPositions
                    // just before reading it. Later slots reach that node afterwards and follow
                    // the list the lead refilled.
                    if (i == 0)
                    {
                        currentNode.PathTravelled = new List<Vector3>(currentNode.PathPositions);
                    }

                    if (navAgents[i].CurrentNode.NodeTravelled != null)
                        navAgents[i].CurrentNode = navAgents[i].CurrentNode.NodeTravelled;

                    // The assignment inside the index resets PathIndex to 0 and reads point 0 in
                    // one step.
                    navAgents[i].TargetPosition = navAgents[i].CurrentNode.PathTravelled[navAgents[i].PathIndex = 0];
                }
                else
                {
                    navAgents[i].TargetPosition = navAgents[i].CurrentNode.PathTravelled[++navAgents[i].PathIndex];
                }
            }
        }
    }

    /// <summary>
    /// A detached unit heads for its own path target, but each step is capped by its distance to
    /// the target slot's pointer. Once that distance fits within one step at twice the normal
    /// speed, the unit is parented to the slot and its entry is dropped.
    /// </summary>
    private void ReplaceUnit()
    {
        for (int i = 0; i < replaceAgent.Count; i++)
        {
            PathNavAgent _agent = replaceAgent[i].navAgent;
            Transform _transform =_agent.transform;

            // A destroyed unit's transform compares equal to null, so its entry is discarded.
            if (_transform == null)
            {
                replaceAgent.Remove(replaceAgent[i]);
                continue;
            }

            float TargetDistance = Vector3.Distance(_agent.TargetPosition, _transform.position);
            if (TargetDistance < 0.1f * MovementSpeed)
            {
                _agent.ReachedPos = true;
            }

            float postTargetDistance = Vector3.Distance(navAgents[replaceAgent[i].targetSlotIndex].transform.position, _transform.position);
            // The speed boost applies only while the column is moving. It always applies once an
            // entry has been retargeted: created at target 3 and original 4, the difference is 1;
            // after a shift to target 2 it is 2.
            float multiplier = (navAgents[0].transform.childCount == 0 ? 1 : ReplaceSpeedMulti);

            if ((replaceAgent[i].originalSlotIndex - replaceAgent[i].targetSlotIndex) >= 2)
            {
                multiplier = ReplaceSpeedMulti;
            }

            //Rotate
            Quaternion CenteredRotation = Quaternion.LookRotation(_agent.TargetPosition - _transform.position);
            _transform.rotation = Quaternion.RotateTowards(_transform.rotation, CenteredRotation, RotationSpeed * Time.fixedDeltaTime * 10 * multiplier);

            //Movement
            Vector3 positionToTravel = (_agent.TargetPosition - _transform.position).normalized;
            _transform.Translate(positionToTravel * Mathf.Min(postTargetDistance, (MovementSpeed * Time.fixedDeltaTime * multiplier)), Space.World);

            // The snap test always uses a factor of 2, not the multiplier. At speed 2 and 0.02 s,
            // a unit within 0.08 of the pointer attaches.
            if (Mathf.Min(postTargetDistance, (MovementSpeed * Time.fixedDeltaTime * 2)) == postTargetDistance)
            {
                replaceAgent[i].navAgent.transform.parent = navAgents[replaceAgent[i].targetSlotIndex].transform;
                replaceAgent.Remove(replaceAgent[i]);
            }
        }

        // This pass advances the path the same way MoveUnit does, but without the lead's
        // PathTravelled refresh.
        for (int i = 0; i < replaceAgent.Count; i++)
        {
            PathNavAgent _agent = replaceAgent[i].navAgent;
            if (_agent.ReachedPos)
            {
                _agent.ReachedPos = false;

                if (_agent.CurrentNode.PathTravelled.Count == _agent.PathIndex + 1)
                {
                    if (_agent.CurrentNode.NodeTravelled != null)
                        _agent.CurrentNode = _agent.CurrentNode.NodeTravelled;

                    _agent.TargetPosition = _agent.CurrentNode.PathTravelled[_agent.PathIndex = 0];
                }
                else
                {
                    _agent.TargetPosition = _agent.CurrentNode.PathTravelled[++_agent.PathIndex];
                }
            }
        }
    }

    /// <summary>
    /// Finds the slot holding the lost unit. Then every occupied slot behind it hands its unit to
    /// the slot directly in front, detaches that unit, and queues it to catch up. Units in slots 0
    /// to 3 with slot 1 lost end up with the former 0, 2 and 3 in slots 0, 1 and 2.
    /// </summary>
    public void ShiftUnitUp(Unit unit)
    {
        for (int i = 0; i < navAgents.Length; i++)
        {
            if (navAgents[i].unit == unit)
            {
                for (int j = i + 1; j < navAgents.Length; j++)
                {
                    if (navAgents[j].unit != null)
                    {
                        navAgents[j - 1].unit = navAgents[j].unit;
                        navAgents[j].unit.transform.parent = null;

                        ReplaceAgent _replace = null;
                        for (int k = 0; k < replaceAgent.Count; k++)
                        {
                            // A unit that is already catching up is matched by its transform, so
                            // it is retargeted rather than queued twice.
                            if (replaceAgent[k].navAgent.transform == navAgents[j].unit.transform)
                            {
                                _replace = replaceAgent[k];
                            }
                        }

                        if (_replace == null)
                        {
                            // The queued copy starts from the vacated slot's path state. It then
                            // swaps in the unit's own transform, so the unit moves itself rather
                            // than the pointer.
                            _replace = new ReplaceAgent((j - 1), new PathNavAgent(navAgents[j]));
                            _replace.navAgent.transform = _replace.navAgent.unit.transform;
                            _replace.navAgent.unit = null;
                            replaceAgent.Add(_replace);
                        }
                        else
                        {
                            _replace.targetSlotIndex = j - 1;
                        }

                        navAgents[j].unit = null;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the current node's travelled list from PathPositions, replacing whatever list was
    /// there.
    /// </summary>
    public void UpdatePath()
    {
        currentNode.PathTravelled = new List<Vector3>(currentNode.PathPositions);
    }

    /// <summary>
    /// Returns the index of the first empty slot, so only the unbroken run from the front is
    /// counted: units in slots 0, 1 and 3 give 2.
    /// </summary>
    public int GetTotalUnits()
    {
        for (int i = 0; i < navAgents.Length; i++)
        {
            if (navAgents[i].unit == null)
            {
                return i;
            }
        }

        return navAgents.Length;
    }

    /// <summary>
    /// Before Initialize, the PathManager's current node stands in for the lead slot.
    /// </summary>
    public Transform GetFirstSlotT()
    {
        if (navAgents == null)
        {
            return PathManager.instance.CurrentNode.transform;
        }

        return navAgents[0].transform;
    }

    /// <summary>
    /// Returns null when the lead slot is empty.
    /// </summary>
    public Transform GetFirstUnitT()
    {
        if (navAgents == null)
        {
            return PathManager.instance.CurrentNode.transform;
        }

        if (navAgents[0].unit != null)
            return navAgents[0].unit.transform;

        return null;
    }

    public Unit GetUnit(int index)
    {
        return navAgents[index].unit;
    }

    public void SetUnit(int index, Unit unit)
    {
        navAgents[index].unit = unit;
    }

    /// <summary>
    /// Both slots must hold units. The slot references are swapped, then the two units exchange
    /// world pose and parent, so each takes the other's place in the column.
    /// </summary>
    public void SwapUnitT(int firstIndex, int secondIndex, bool verifyShield = true)
    {
        Unit _firstUnit = navAgents[firstIndex].unit;
        Unit _secondUnit = navAgents[secondIndex].unit;

        //Set FirstVar
        Vector3 firstPos = navAgents[firstIndex].unit.transform.position;
        Quaternion firstRot = navAgents[firstIndex].unit.transform.rotation;
        Transform firstParent = navAgents[firstIndex].unit.transform.parent;
        Transform firstTransform = _firstUnit.transform;

        //Set SecondVar
        Vector3 secondPos = navAgents[secondIndex].unit.transform.position;
        Quaternion secondRot = navAgents[secondIndex].unit.transform.rotation;
        Transform secondParent = navAgents[secondIndex].unit.transform.parent;
        Transform secondTransform = _secondUnit.transform;

        //Replace variable
        navAgents[firstIndex].unit = _secondUnit;
        navAgents[secondIndex].unit = _firstUnit;

        //Replace First transform with second transform based on var
        firstTransform.position = secondPos;
        firstTransform.rotation = secondRot;
        firstTransform.parent = secondParent;

        //Replace First transform with first transform based on var
        secondTransform.position = firstPos;
        secondTransform.rotation = firstRot;
        secondTransform.parent = firstParent;

        // Queue entries tracking either transform are switched, so each entry keeps driving
        // whichever unit now stands at the position it was moving.
        for (int i = 0; i < replaceAgent.Count; i++)
        {
            if (replaceAgent[i].navAgent.transform == firstTransform)
            {
                replaceAgent[i].navAgent.transform = secondTransform;
            }
            else if (replaceAgent[i].navAgent.transform == secondTransform)
            {
                replaceAgent[i].navAgent.transform = firstTransform;
            }
        }

        // The GameManager's shield setup is rerun when either unit is a shield unit or has a
        // shield. Passing false skips that check, but the camera is always refocused.
        if (verifyShield)
        {
            if (navAgents[firstIndex].unit.IsShieldUnit
                || navAgents[secondIndex].unit.IsShieldUnit
                || navAgents[firstIndex].unit.HasShield
                || navAgents[secondIndex].unit.HasShield)
            {
                gameManager.SetupShield();
            }

        }

        gameManager.RefocusCameraOnUnit(false);
    }

    /// <summary>
    /// Returns the lead slot's path point index, or 0 before Initialize.
    /// </summary>
    public int GetFirstIndex()
    {
        if (navAgents == null)
        {
            return 0;
        }

        return navAgents[0].PathIndex;
    }
    /// <summary>
    /// Only shield units that are active and enabled are listed, by slot index.
    /// </summary>
    public List<int> GetShieldUnitIndex()
    {
        List<int> indexes = new List<int>();
        for (int i = 0; i < navAgents.Length; i++)
        {
            if (navAgents[i].unit != null)
            {
                if (navAgents[i].unit.IsShieldUnit && navAgents[i].unit.isActiveAndEnabled)
                {
                    indexes.Add(i);
                }
            }
        }

        return indexes;
    }

    /// <summary>
    /// Keys are slot indexes. A slot with a key activates its shield with the mapped value; every
    /// other occupied slot gets false and 0.
    /// </summary>
    public void ActivateShield(Dictionary<int, float> activeUnitIndex)
    {
        for (int i = 0; i < navAgents.Length; i++)
        {
            if (navAgents[i].unit != null)
            {
                navAgents[i].unit.ActivateShield(activeUnitIndex.ContainsKey(i), activeUnitIndex.ContainsKey(i) ? activeUnitIndex[i] : 0);
            }
        }
    }
}
