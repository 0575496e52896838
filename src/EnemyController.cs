/*
 * Drives a computer-controlled faction through a serialized list of commands run in order. Init
 * binds the faction and starts the first entry; Update then advances to the next entry or lets
 * ProcessCommand work on the current one. StartCommand fills the shared timer, blueprint and
 * count, ProcessCommand uses them up frame by frame, and StartNextCommand moves on once a command
 * is done. After the last entry the list resumes at startLoopId, so the entries before it form a
 * one-time opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class EnemyController : MonoBehaviour
{
    [SerializeField]
    private FactionProvider factionProvider;

    [SerializeField]
    private BlueprintProvider blueprintProvider;

    [SerializeField]
    private UnitFactory unitsFactory;

    [SerializeField]
    private List<Command> commands = new List<Command>();

    /// <summary>
    /// With ten commands and the default of 6, the order is 0 to 9, then 6 to 9 repeating.
    /// </summary>
    [SerializeField]
    private int startLoopId = 6;
    
    private Faction faction;
    
    /// <summary>
    /// Init sets this to -1 so the first StartNextCommand selects entry 0.
    /// </summary>
    private int commandId;
    private int count;
    private Command current;
    private ProjectBlueprint blueprint;
    private float timer;

    public void Init(Faction controlFaction)
    {
        this.faction = controlFaction;
        commandId = -1;
        StartNextCommand();
    }

    public void Update()
    {
        if (faction == null)
        {
            return;
        }

        // current stays null while no command could be picked, such as with an empty list, so this
        // retries each frame.
        if (current == null)
        {
            StartNextCommand();
        }
        else
        {
            ProcessCommand(current);
        }
    }

    private void StartNextCommand()
    {
        if (commands.Count == 0)
        {
            return;
        }

        commandId++;
        if (commandId >= commands.Count)
        {
            commandId = startLoopId;
        }

        current = commands[commandId];
        StartCommand(current);
    }
    
    private void ProcessCommand(Command current)
    {
        if (current == null)
        {
            return;
        }

        switch (current.Type)
        {
            case CommandType.Wait:
            case CommandType.AttackNearest:
                // Both types wait out the timer; once it drops below zero the next command starts
                // in the same frame.
                timer -= Time.deltaTime;
                if (timer < 0f)
                {
                    StartNextCommand();
                }
                break;

            case CommandType.BuildProject:
                // A blueprint not found for the Id, or a spent count, ends the command.
                if (blueprint == null || count <= 0)
                {
                    StartNextCommand();
                }
                else if (faction.ResourceUnitCount > blueprint.Cost)
                {
                    // Always uses the first base in the faction's list; with none left, the copy is
                    // skipped.
                    faction.Bases.FirstOrDefault()?.StartProject(blueprint);
                    // One copy per frame, and only while resources strictly exceed the cost: with
                    // count 3 the command queues over three frames and ends on the fourth.
                    count--;
                }
                break;

            case CommandType.BuildUnit:
                if (blueprint == null || count <= 0)
                {
                    StartNextCommand();
                }
                else if (faction.ResourceUnitCount > blueprint.Cost)
                {
                    // The first officer of this faction takes the order and spends the cost
                    // through its StartProject.
                    var officer = FindFirstArmy();
                    if (officer != null)
                    {
                        officer.StartProject(blueprint);
                        count--;
                    }
                    else
                    {
                        Debug.Log("No army for unt build!");
                        // Without an officer the remaining copies are dropped, and the next frame
                        // ends the command.
                        count = 0;
                    }
                }
                break;

            case CommandType.BuildColony:
                if (blueprint == null || count <= 0)
                {
                    StartNextCommand();
                }
                else
                {
                    if (faction.ResourceUnitCount > blueprint.Cost)
                    {
                        var mainBase = faction.Bases.FirstOrDefault();
                        if (mainBase == null)
                        {
                            Debug.LogError("Can't build outpost - main base is empty for " + blueprint.ID);
                            StartNextCommand();
                        }
                        else
                        {
                            var position = mainBase.transform.position;
                            var point = FindNearestPoint(position);
                            if (point == null)
                            {
                                Debug.LogError("Can't build outpost - no clear points");
                                StartNextCommand();
                            }
                            else
                            {
                                // The outpost assembler spawns where the main base stands now once
                                // the project finishes, and is sent to the free control point chosen
                                // now.
                                var project = new BuildProject(blueprint.BuildTime, blueprint.ID, blueprint.ID, readyProject =>
                                {
                                    unitsFactory.CreateOutpostAssembler(faction, position, point);
                                });
                                // Resources were checked to exceed the cost, so
                                // Faction.BuildProject can pay and queues the project.
                                faction.BuildProject(project, blueprint.Cost);
                                count--;
                            }
                        }
                    }
                }
                break;

            case CommandType.BuildArmy:
                break;
        }
    }

    /// <summary>
    /// Returns the control point with no base that lies nearest to position, or null when every
    /// point has a base.
    /// </summary>
    private ControlPoint FindNearestPoint(Vector3 position)
    {
        var points = FindObjectsOfType<ControlPoint>().Where(o => o.Base == null).ToList();
        points.Sort((a, b) => Vector3.Distance(a.transform.position, position) - Vector3.Distance(b.transform.position, position) > 0 ? 1 : -1);
        return points.FirstOrDefault();
    }

    /// <summary>
    /// Takes the first officer of this faction that the scene search returns.
    /// </summary>
    private Officer FindFirstArmy()
    {
        return FindObjectsOfType<Officer>()
            .ToList()
            .Where(o => o.FactionId == faction.ID)
            .FirstOrDefault();
    }

    /// <summary>
    /// Sets the shared fields that ProcessCommand reads for the command that has just become
    /// current.
    /// </summary>
    private void StartCommand(Command current)
    {
        if (current == null)
        {
            return;
        }

        switch (current.Type)
        {
            case CommandType.Wait:
                // Wait reads Count as seconds; a Count of 3 keeps it running for about three
                // seconds of frame time.
                timer = current.Count;
                break;

            case CommandType.BuildProject:
                blueprint = FindBaseBlueprint(current.Id);
                this.count = current.Count;
                break;

            case CommandType.BuildUnit:
                blueprint = FindOfficerBlueprint(current.Id);
                this.count = current.Count;
                break;

            case CommandType.BuildColony:
                // Colony commands ignore Id and always use the first control point project.
                blueprint = blueprintProvider.ControlPointProjects[0];
                this.count = current.Count;
                break;

            case CommandType.AttackNearest:
                // Moves the army to stop 1.5 units short of the target on its own side.
                // With no army left, it only waits.
                var origin = FindFirstArmy();
                if (origin != null)
                {
                    Vector3 target = FindNearestEnemy(origin.transform.position);
                    var direction = (origin.transform.position - target).normalized;
                    origin.MoveTo(target + direction * 1.5f);
                }

                // The attack command then holds for one second before the next one starts.
                timer = 1f;
                break;

            case CommandType.BuildArmy:
                break;
        }
    }

    /// <summary>
    /// Targets the nearest officer of another faction; only when there is none does it pick the
    /// nearest base of another faction, and with neither it returns the world origin.
    /// </summary>
    private Vector3 FindNearestEnemy(Vector3 position)
    {
        var units = FindObjectsOfType<Officer>().ToList()
            .Where(o => o.FactionId != faction.ID)
            .ToList();

        if (units.Count > 0)
        {
            units.Sort((a, b) => Vector3.Distance(a.transform.position, position) - Vector3.Distance(b.transform.position, position) > 0 ? 1 : -1);
            return units.First().transform.position;
        }

        var bases = FindObjectsOfType<Base>().ToList()
            .Where(o => o.FactionId != faction.ID)
            .ToList();
        if (bases.Count > 0)
        {
            bases.Sort((a, b) => Vector3.Distance(a.transform.position, position) - Vector3.Distance(b.transform.position, position) > 0 ? 1 : -1);
            return bases.First().transform.position;
        }

        return Vector3.zero;
    }
    
    /// <summary>
    /// Returns null when no base project has this ID, which ends the build command on its first
    /// frame.
    /// </summary>
    private ProjectBlueprint FindBaseBlueprint(string id)
    {
        return blueprintProvider.BaseProjects
            .Where(b => b.ID == id)
            .FirstOrDefault();
    }
    
    private ProjectBlueprint FindOfficerBlueprint(string id)
    {
        return blueprintProvider.OfficerProjects
            .Where(b => b.ID == id)
            .FirstOrDefault();
    }

    /// <summary>
    /// Count means seconds for Wait and copies for the build commands; Id names the blueprint for
    /// BuildProject and BuildUnit.
    /// </summary>
    [Serializable]
    public sealed class Command
    {
        [SerializeField]
        public CommandType Type;

        [SerializeField]
        public int Count;

        [SerializeField]
        public string Id = string.Empty;
    }
}
