using UnityEngine;

/// <summary>
/// Lets the game select the Officer or the Base on this object alike.
/// </summary>
public sealed class SelectionHelper : MonoBehaviour
{
    private Officer Officer => GetComponent<Officer>();
    private Base Base => GetComponent<Base>();

    public int factionId => Officer != null ? Officer.FactionId : Base.FactionId;

    public bool CanMove()
    {
        return Officer != null;
    }

    /// <summary>
    /// Null once this object is destroyed.
    /// </summary>
    public string GetDescription()
    {
        if (this == null)
        {
            return null;
        }

        return Officer != null ? Officer.GetDescription() : Base.GetDescription();
    }

    public ProjectBlueprint[] GetAvailableProjects()
    {
        return Officer != null ? Officer.GetAvailableProjects() : Base.GetAvailableProjects();
    }

    public void StartProject(ProjectBlueprint blueprint)
    {
        if (Officer != null)
        {
            Officer.StartProject(blueprint);
        }
        else
        {
            Base.StartProject(blueprint);
        }
    }

    public void MoveTo(Vector3 position)
    {
        Officer.MoveTo(position);
    }
}
