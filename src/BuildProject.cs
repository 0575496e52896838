using System;

/// <summary>
/// A queued project; once built, onReady gets the result ID.
/// </summary>
public sealed class BuildProject
{
    public readonly float BuildTime;
    public readonly string ID;
    private readonly string resultId;
    private readonly Action<string> onReady;

    public BuildProject(float buildTime, string id, string resultId, Action<string> onReady)
    {
        BuildTime = buildTime;
        ID = id;
        this.resultId = resultId;
        this.onReady = onReady;
    }

    public void Finish()
    {
        onReady(resultId);
    }
}
