/*
 * Runs a match. Awake creates the player and enemy factions with IDs 0 and 1 and hands them to the
 * shared provider. It then gives each faction starting resources, a main base on its control point
 * and an army, and starts the enemy script. Each frame it advances every faction's build queue,
 * refreshes the status text and panel, and checks for a win or loss. Clicks from the camera model
 * select a unit or base first, and a control point only when nothing selectable was hit; the
 * panel's chosen project goes to whichever is selected.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class Game : MonoBehaviour
{
    /// <summary>
    /// Used both as the player's faction ID and as the index into the provider's array, which match
    /// because Awake places the factions in ID order.
    /// </summary>
    [SerializeField]
    private int playerFactionId;

    [SerializeField]
    private Camera controlCamera;

    [SerializeField]
    private ControlPoint playerPoint;
    
    [SerializeField]
    private ControlPoint enemyPoint;

    [SerializeField]
    private ControlPanel controlPanel;

    [SerializeField]
    private Text statusText;

    [SerializeField]
    private FactionProvider factionProvider;

    [SerializeField]
    private UnitFactory unitsFactory;

    [SerializeField]
    private SelectionView selectionView;

    [SerializeField]
    private BlueprintProvider blueprints;

    [SerializeField]
    private GameObject winUI;

    [SerializeField]
    private GameObject loseUI;
    
    [SerializeField]
    private EnemyController enemyController;
    
    [SerializeField]
    private int defaultResources = 50;

    [SerializeField]
    private string mainMenuScene = "MainMenu";
    
    private CameraControlModel cameraModel;
    private SelectionHelper selection;
    private ControlPoint selectedControlPoint;
    private readonly Plane floor = new Plane(Vector3.up, Vector3.zero);
    private System.Text.StringBuilder props = new System.Text.StringBuilder();
    private bool isPlaying;
    
    private void Awake()
    {
        cameraModel = new CameraControlModel(OnPointSelect);
        SelectElement(null);
        
        var player = new Faction("Player", 0, Color.blue);
        var enemy = new Faction("Overmind", 1, Color.red);
        factionProvider.SetFactions(new [] { player, enemy });
        
        // Each army leaves its point diagonally, the player's towards +x/+z and the enemy's
        // towards -x/-z.
        BuildDefaultSet(player, playerPoint, playerPoint.transform.position + new Vector3(1, 0, 1));
        BuildDefaultSet(enemy, enemyPoint, enemyPoint.transform.position - new Vector3(1, 0, 1));
        
        isPlaying = true;
        
        winUI.SetActive(false);
        loseUI.SetActive(false);
        
        enemyController.Init(enemy);
    }

    private void BuildDefaultSet(Faction faction, ControlPoint startPoint, Vector3 armyTarget)
    {
        faction.AddResources(defaultResources);
        unitsFactory.CreateMainBase(faction, startPoint);
        var army = unitsFactory.CreateArmy(faction, startPoint.transform.position);
        army.MoveTo(armyTarget);
    }

    private void OnPointSelect(Vector2 point)
    {
        // Item selection is tried first; SelectElement also clears any selected control point, so
        // the control point is set afterwards.
        var selectionHelper = TrySelectItem(point);
        SelectElement(selectionHelper);

        if (selectionHelper == null)
        {
            SelectControlPoint(TrySelectControlPoint(point));
        }
    }

    private void Update()
    {
        cameraModel.Process();
        CheckWinConditions();

        // Right-click moves only a selection that can move and belongs to the player.
        if (Input.GetMouseButtonDown(1) && selection != null && selection.CanMove() && selection.factionId == playerFactionId)
        {
            TryMoveArmy(Input.mousePosition);
        }
        
        foreach (var faction in factionProvider.Factions)
        {
            // Queues advance by frame time, so projects progress at the same rate whatever the
            // frame rate.
            faction.BuildQueue.Build(Time.deltaTime);
        }

        SetStatus(factionProvider.Factions[playerFactionId]);
        controlPanel.UpdateProperties(selection?.GetDescription());

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene(mainMenuScene);    
        }
    }

    private void CheckWinConditions()
    {
        if (!isPlaying)
        {
            return;
        }
        
        // All is true on an empty list, so losing every base also counts as having no main base.
        var playerBases = factionProvider.Factions[playerFactionId].Bases;
        if (playerBases.All(b => !b.IsMainBase))
        {
            loseUI.SetActive(true);
            isPlaying = false;
        }

        // The enemy is read from index 1 regardless of playerFactionId.
        var enemyBases = factionProvider.Factions[1].Bases;
        if (enemyBases.All(b => !b.IsMainBase))
        {
            winUI.SetActive(true);
            isPlaying = false;
        }
    }

    private void SetStatus(Faction faction)
    {
        props.Clear();
        
        var resources = faction.ResourceUnitCount;
        props.Append($"{resources}\n");

        var progress = faction.BuildQueue.CurrentProject;
        if (progress != null)
        {
            // The percentage is 100 minus BuildTime scaled by 100; a BuildTime of 0.25 shows 75%.
            props.Append($"\n{progress.ID} -> ({100 - (int)(faction.BuildQueue.BuildTime * 100f)}%)");
        }
        
        AppendCollapsedQueue(props, faction);
        
        statusText.text = props.ToString();
    }

    /// <summary>
    /// Lists the waiting projects, merging only runs of adjacent equal IDs: a queue of A, A, B, A
    /// prints A (2), then B, then A. The first AppendItem call sees a count of 0 and writes
    /// nothing, and the call after the loop flushes the last run.
    /// </summary>
    private void AppendCollapsedQueue(System.Text.StringBuilder props, Faction faction)
    {
        string similar = string.Empty;
        int count = 0;
        
        foreach (var project in faction.BuildQueue.Queue)
        {
            if (similar != project.ID)
            {
                AppendItem(props, similar, count);
                count = 1;
                similar = project.ID;
            }
            else
            {
                count += 1;
            }
        }
        
        AppendItem(props, similar, count);
    }

    private void AppendItem(System.Text.StringBuilder props, string similar, int count)
    {
        if (count == 0)
        {
            return;
        }
        
        if (count == 1)
        {
            props.Append("\n" + similar + " - (0%)");
        }
        else
        {
            props.Append($"\n{similar} ({count}) - (0%)");
        }
    }

    /// <summary>
    /// Moves the selection to where the cursor ray meets the ground plane at height 0; a ray that
    /// misses the plane sends no order.
    /// </summary>
    private void TryMoveArmy(Vector3 mousePosition)
    {
        Ray cursorRay = controlCamera.ScreenPointToRay(mousePosition);
        if (floor.Raycast(cursorRay, out var distance))
        {
            var hitPos = cursorRay.GetPoint(distance);
            selection.MoveTo(hitPos);
        }
    }

    private SelectionHelper TrySelectItem(Vector3 point)
    {
        var ray = controlCamera.ScreenPointToRay(point);
        // Only colliders within 50 units of the camera can be picked.
        if (Physics.Raycast(ray, out var hit, 50f))
        {
            return hit.collider.GetComponent<SelectionHelper>();
        }
        
        return null;
    }
    
    private ControlPoint TrySelectControlPoint(Vector3 point)
    {
        var ray = controlCamera.ScreenPointToRay(point);
        if (Physics.Raycast(ray, out var hit, 50f))
        {
            return hit.collider.GetComponent<ControlPoint>();
        }
        
        return null;
    }

    /// <summary>
    /// Also clears the selected control point, so callers that choose a point must do so after this
    /// call.
    /// </summary>
    private void SelectElement(SelectionHelper selectedItem)
    {
        selection = selectedItem;
        controlPanel.Show(selection?.GetAvailableProjects(), OnProjectSelected);
        SelectControlPoint();
        selectionView.SetSelection(selection);
    }

    /// <summary>
    /// A selected item takes precedence over a selected control point.
    /// </summary>
    private void OnProjectSelected(ProjectBlueprint project)
    {
        if (selection != null)
        {
            selection.StartProject(project);
        }
        else if (selectedControlPoint != null)
        {
            TryBuildOutpost(project, selectedControlPoint);
        }
        else
        {
            Debug.LogError("No processor for " + project.ID + " - all selections is empty");
        }
    }

    /// <summary>
    /// The resulting outpost assembler starts where the player's first base stands now, even if it
    /// falls meanwhile; the project is dropped silently if resources fall short.
    /// </summary>
    private void TryBuildOutpost(ProjectBlueprint blueprint, ControlPoint point)
    {
        var faction = factionProvider.Factions[playerFactionId];
        var mainBase = faction.Bases.FirstOrDefault();
        if (mainBase == null)
        {
            Debug.LogError("Can't build outpost - main base is empty for " + blueprint.ID);
            return;
        }
        
        var position = mainBase.transform.position;
        var project = new BuildProject(blueprint.BuildTime, blueprint.ID, blueprint.ID, readyProject =>
        {
            unitsFactory.CreateOutpostAssembler(faction, position, point);
        });
        faction.BuildProject(project, blueprint.Cost);
    }

    /// <summary>
    /// Called with no argument to clear the control point. A point switches the panel to control
    /// point projects and is highlighted only while no item is selected.
    /// </summary>
    private void SelectControlPoint(ControlPoint controlPoint = null)
    {
        selectedControlPoint = controlPoint;
        if (controlPoint != null && selection == null)
        {
            controlPanel.Show(blueprints.ControlPointProjects, OnProjectSelected);
        }

        if (controlPoint != null && selection == null)
        {
            selectionView.SetObject(controlPoint.transform);
        }
    }
}
