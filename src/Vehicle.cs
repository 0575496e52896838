using System;

/// <summary>
/// One unit of an army, with its own lives and the seconds until its next shot.
/// </summary>
[Serializable]
public sealed class Vehicle
{
    public UnitBlueprint Blueprint;
    public int Lives;
    public float Reload;

    public Vehicle(UnitBlueprint blueprint, float reload)
    {
        Blueprint = blueprint;
        Lives = blueprint.Lives;
        Reload = reload;
    }
}
