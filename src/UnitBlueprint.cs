using System;

/// <summary>
/// A kind of vehicle; FireRange is in units, ReloadTime in seconds.
/// </summary>
[Serializable]
public sealed class UnitBlueprint
{
    public string ID;
    public int Lives;
    public int Damage;
    public float FireRange;
    public float ReloadTime;
}
