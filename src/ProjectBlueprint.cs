using System;

/// <summary>
/// A project that a selection offers; BuildTime is in seconds.
/// </summary>
[Serializable]
public sealed class ProjectBlueprint
{
    public string ID;
    public int Cost;
    public float BuildTime;
}
