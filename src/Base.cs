using UnityEngine;

/// <summary>
/// A main base or an outpost; its army is its defence, so the base's lives are its army's, and the
/// base falls with it.
/// </summary>
public sealed class Base : MonoBehaviour
{
    [SerializeField]
    private bool isMainBase;

    [SerializeField]
    private Army army;

    [SerializeField]
    private BlueprintProvider blueprints;

    [SerializeField]
    private UnitFactory unitFactory;

    [SerializeField]
    private int income = 1;

    /// <summary>
    /// Seconds between two incomes.
    /// </summary>
    [SerializeField]
    private float incomePeriod = 1f;

    private float incomeTimer;

    public Faction Faction { get; private set; }
    public int FactionId => Faction.ID;
    public bool IsMainBase => isMainBase;

    public void Init(Faction faction)
    {
        Faction = faction;
        army.Init(faction.ID, faction.Color);
        faction.AddBase(this);
    }

    public string GetDescription()
    {
        return $"{Faction.Name} Base\nLives {army.Lives}";
    }

    public ProjectBlueprint[] GetAvailableProjects()
    {
        return blueprints.BaseProjects;
    }

    public void StartProject(ProjectBlueprint blueprint)
    {
        var project = new BuildProject(blueprint.BuildTime, blueprint.ID, blueprint.ID, FinishProject);
        Faction.BuildProject(project, blueprint.Cost);
    }

    /// <summary>
    /// This may run after the base fell; the overloaded equality makes it null then.
    /// </summary>
    public void FinishProject(string projectId)
    {
        if (this == null)
        {
            return;
        }

        var newArmy = unitFactory.CreateArmy(Faction, transform.position);
        newArmy.MoveTo(transform.position + new Vector3(1, 0, 1));
    }

    private void Update()
    {
        incomeTimer += Time.deltaTime;
        if (incomeTimer >= incomePeriod)
        {
            incomeTimer -= incomePeriod;
            Faction.AddResources(income);
        }
    }

    private void OnDestroy()
    {
        Faction.RemoveBase(this);
    }
}
