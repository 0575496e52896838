/*
 * Represents an army on the map. Init binds it to a faction and passes the faction's ID and color
 * to its Army and renderers. MoveTo only sets a target, which Update approaches at speed each
 * frame while turning the Army toward it. Projects started here are queued on the faction and, on
 * completion, add a vehicle to this army.
 */
using System.Linq;
using UnityEngine;

public sealed class Officer : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer[] renderers;

    [SerializeField]
    private TextMesh livesCount;

    [SerializeField]
    private float speed = 1f;

    [SerializeField]
    private Army army;

    [SerializeField]
    private BlueprintProvider blueprints;

    [SerializeField]
    private float minSelectionRadius = 0.5f;

    public Faction Faction { get; private set; }
    public int FactionId { get { return this.Faction.ID; } }
    public float FireRange => army.FireRange;    
    public float Radius => Mathf.Max(minSelectionRadius, army.Radius);
    /// <summary>
    /// Starts at the world origin, so an officer never given MoveTo walks there.
    /// </summary>
    public Vector3 TargetPosition = Vector3.zero;

    public string GetDescription()
    {
        return $"{Faction.Name} Army\nLives {army.Lives}";
    }

    public void StartProject(ProjectBlueprint blueprint)
    {
        var project = new BuildProject(blueprint.BuildTime, blueprint.ID, blueprint.ID, FinishProject);
        Faction.BuildProject(project, blueprint.Cost);
    }

    public void FinishProject(string projectId)
    {
        // Unity reports a destroyed object as null, so a project that finishes after this officer
        // is gone is ignored.
        if (this == null)
        {
            return;
        }
        
        // The finished project's ID must match a unit blueprint; a project with no matching unit
        // throws.
        var nextUnit = blueprints.Units.Where(blueprint => blueprint.ID == projectId).FirstOrDefault();
        if (nextUnit == null)
        {
            throw new System.NullReferenceException("building unit " + projectId + " not supported");
        }

        army.AddUnit(new Vehicle(nextUnit, Random.Range(0f, 1f)));
    }

    public ProjectBlueprint[] GetAvailableProjects()
    {
        return blueprints.OfficerProjects;
    }

    public void Init(Faction newFaction)
    {
        Faction = newFaction;
        army.Init(Faction.ID, Faction.Color);
        SetColor(Faction.Color);
    }

    public void MoveTo(Vector3 position)
    {
        TargetPosition = position;
    }

    private void Awake()
    {
        army.SetAngle(Random.Range(0, 360));
        livesCount.text = army.Lives.ToString();
    }

    private void Update()
    {
        ProcessMove();
        livesCount.text = army.Lives.ToString();
    }

    private void ProcessMove()
    {
        var delta = TargetPosition - transform.position;
        var step = speed * Time.deltaTime;
        // Squared lengths avoid a square root; with speed 1 and a 0.02 s frame, any remaining
        // distance under 0.02 snaps to the target.
        if (delta.sqrMagnitude < step * step)
        {
            transform.position = TargetPosition;
        }
        else
        {
            transform.position += delta.normalized * step;
            float angle = Utils.GetAngle(new Vector2(delta.x, delta.z));
            army.SetAngle(angle);
        }
    }

    private void SetColor(Color color)
    {
        if (renderers == null)
        {
            return;
        }

        foreach (var renderer in renderers)
        {
            // Reading material gives this renderer its own copy, so tinting does not affect others
            // sharing the asset.
            renderer.material.color = color;
        }
    }

    [ContextMenu("Find renderers")]
    private void FindRenderers()
    {
        renderers = GetComponentsInChildren<MeshRenderer>();
    }
}
