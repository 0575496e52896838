using UnityEngine;

/// <summary>
/// The projects of bases, armies and free control points, and the units that army projects build.
/// </summary>
public sealed class BlueprintProvider : ScriptableObject
{
    public ProjectBlueprint[] BaseProjects;
    public ProjectBlueprint[] OfficerProjects;
    public ProjectBlueprint[] ControlPointProjects;
    public UnitBlueprint[] Units;
}
