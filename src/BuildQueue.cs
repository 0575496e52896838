using System.Collections.Generic;

/// <summary>
/// Builds one project at a time, in the order they were added.
/// </summary>
public sealed class BuildQueue
{
    private readonly List<BuildProject> queue = new List<BuildProject>();

    /// <summary>
    /// The waiting projects, without the current one.
    /// </summary>
    public IReadOnlyList<BuildProject> Queue => queue;
    public BuildProject CurrentProject { get; private set; }

    /// <summary>
    /// The share of the current project still to build, from 1 down to 0.
    /// </summary>
    public float BuildTime { get; private set; }

    public void Add(BuildProject project)
    {
        queue.Add(project);
    }

    /// <summary>
    /// The current project is cleared before it is finished, so a callback that throws does not
    /// block the queue.
    /// </summary>
    public void Build(float deltaTime)
    {
        if (CurrentProject == null)
        {
            if (queue.Count == 0)
            {
                return;
            }

            CurrentProject = queue[0];
            queue.RemoveAt(0);
            BuildTime = 1f;
        }

        BuildTime -= deltaTime / CurrentProject.BuildTime;
        if (BuildTime > 0f)
        {
            return;
        }

        var finished = CurrentProject;
        CurrentProject = null;
        BuildTime = 0f;
        finished.Finish();
    }
}
