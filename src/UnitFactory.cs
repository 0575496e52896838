/*
 * Creates game objects from its prefabs: each method instantiates with no rotation, binds the new
 * object to the faction through Init and returns it. Bases appear at the control point's position
 * and are placed onto that point. The outpost assembler spawns at a given position and receives
 * its destination point.
 */
using UnityEngine;

public sealed class UnitFactory : ScriptableObject
{
    [SerializeField]
    private Officer armyPrefab;

    [SerializeField]
    private Base mainBasePrefab;

    [SerializeField]
    private Base outpostPrefab;

    [SerializeField]
    private OutpostAssemblyUnit outpostAssemblyUnitPrefab;
    
    public Officer CreateArmy(Faction faction, Vector3 position)
    {
        var newArmy = Instantiate(armyPrefab, position, Quaternion.identity);
        newArmy.Init(faction);
        return newArmy;
    }

    public OutpostAssemblyUnit CreateOutpostAssembler(Faction faction, Vector3 position, ControlPoint point)
    {
        var newUnit = Instantiate(outpostAssemblyUnitPrefab, position, Quaternion.identity);
        newUnit.Init(faction, point);
        return newUnit;
    }

    public Base CreateMainBase(Faction faction, ControlPoint point)
    {
        var newBase = Instantiate(mainBasePrefab, point.transform.position, Quaternion.identity);
        newBase.Init(faction);
        point.PlaceBase(newBase);
        return newBase;
    }
    
    public Base CreateOutpost(Faction faction, ControlPoint point)
    {
        var newBase = Instantiate(outpostPrefab, point.transform.position, Quaternion.identity);
        newBase.Init(faction);
        point.PlaceBase(newBase);
        return newBase;
    }
}
