/*
 * Builds the game's content in code: Register makes the blueprints, shared assets and prefabs
 * once, and each scene's objects are made by a callback that the engine runs every time that scene
 * loads. Components are wired with Set, which writes serialized fields by name through reflection,
 * so each string must match a field name exactly. Register must run before the first load, because
 * loading looks the scene up by name.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: the assets, the prefabs and the scenes "MainMenu" and "Game", with serialized
/// fields set by name, as the engine's loader does.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        var tank = new UnitBlueprint { ID = "Tank", Lives = 10, Damage = 2, FireRange = 2.5f, ReloadTime = 1f };
        // A main base holds two turrets, so it starts with 60 lives, and a lone tank dealing 2 a
        // shot needs 30 hits to destroy it.
        var turret = new UnitBlueprint { ID = "Turret", Lives = 30, Damage = 3, FireRange = 3f, ReloadTime = 1.5f };
        var blueprints = ScriptableObject.CreateInstance<BlueprintProvider>();
        blueprints.OfficerProjects = new[] { new ProjectBlueprint { ID = "Tank", Cost = 10, BuildTime = 5f } };
        blueprints.BaseProjects = new[] { new ProjectBlueprint { ID = "Army", Cost = 30, BuildTime = 10f } };
        blueprints.ControlPointProjects = new[] { new ProjectBlueprint { ID = "Outpost", Cost = 20, BuildTime = 10f } };
        blueprints.Units = new[] { tank, turret };

        var effect = new GameObject("TextEffect");
        // The prefab's TextEffect and TextMesh sit on one object, so the effect writes its text to
        // that same object.
        var textEffects = ScriptableObject.CreateInstance<TextEffectController>()
            .Set("textEffectPrefab", effect.AddComponent<TextEffect>().Set("textMesh", effect.AddComponent<TextMesh>()));
        var factions = ScriptableObject.CreateInstance<FactionProvider>();
        var factory = ScriptableObject.CreateInstance<UnitFactory>();

        var army = Unit("Army", 0.5f);
        // The army prefab carries two tanks, 20 lives in all, and the sphere collider it gets from
        // Unit is what Physics.Raycast can meet.
        var armyPrefab = army.AddComponent<Officer>()
            .Set("army", Army(army, textEffects, tank, tank))
            .Set("livesCount", army.AddComponent<TextMesh>())
            .Set("blueprints", blueprints);
        var assembler = new GameObject("Outpost Assembler");
        // The assembler's unitFactory is this same factory, so the factory and one of its prefabs
        // refer to each other.
        factory.Set("armyPrefab", armyPrefab)
            .Set("mainBasePrefab", Base("Main Base", true, blueprints, factory, textEffects, turret, turret))
            .Set("outpostPrefab", Base("Outpost", false, blueprints, factory, textEffects, turret))
            .Set("outpostAssemblyUnitPrefab", assembler.AddComponent<OutpostAssemblyUnit>()
                .Set("army", Army(assembler, textEffects, tank))
                .Set("unitFactory", factory));

        var buttonPrefab = Button("Button", string.Empty);

        // The engine destroys the previous scene's objects before a setup runs, so every load
        // rebuilds the scene from scratch.
        Engine.AddScene("MainMenu", () =>
        {
            var menu = new GameObject("MainMenu").AddComponent<MainMenuUI>();
            Button("Play", "Play").onClick.AddListener(() => menu.StartScene("Game"));
        });

        Engine.AddScene("Game", () =>
        {
            var camera = new GameObject("Camera");
            // With the stub camera looking down from height 20, screen point (4, 4) casts a ray
            // from (4, 20, 4) that meets Enemy Point's radius-1 collider at distance 19.
            camera.transform.position = new Vector3(0, 20, 0);
            var panel = new GameObject("ControlPanel");
            var range = new GameObject("FireRange");
            var win = Button("WinUI", "You won! Main menu");
            win.onClick.AddListener(win.gameObject.AddComponent<WinUI>().LoadMainMenu);
            var lose = Button("LoseUI", "You lost! Main menu");
            lose.onClick.AddListener(lose.gameObject.AddComponent<LoseUI>().LoadMainMenu);
            // The enemy's script runs in order: wait, build a tank, wait, build a colony, wait,
            // start an Army project, build another tank, then attack the nearest.
            var commands = new List<EnemyController.Command>
            {
                Command(CommandType.Wait, 5),
                Command(CommandType.BuildUnit, 1, "Tank"),
                Command(CommandType.Wait, 10),
                Command(CommandType.BuildColony, 1),
                Command(CommandType.Wait, 10),
                Command(CommandType.BuildProject, 1, "Army"),
                Command(CommandType.BuildUnit, 1, "Tank"),
                Command(CommandType.AttackNearest, 1)
            };

            // The player's point (-4, -4) and the enemy's (4, 4) sit at opposite corners; Game,
            // the factory's prefabs and the enemy controller share one blueprint provider and one
            // unit factory.
            new GameObject("Game").AddComponent<Game>()
                .Set("controlCamera", camera.AddComponent<Camera>())
                .Set("playerPoint", Point("Player Point", -4, -4))
                .Set("enemyPoint", Point("Enemy Point", 4, 4))
                .Set("controlPanel", panel.AddComponent<ControlPanel>()
                    .Set("properties", panel.AddComponent<Text>())
                    .Set("buttonPrefab", buttonPrefab))
                .Set("statusText", new GameObject("Status").AddComponent<Text>())
                .Set("factionProvider", factions)
                .Set("unitsFactory", factory)
                .Set("selectionView", new GameObject("Selection").AddComponent<SelectionView>()
                    .Set("fireRangeView", range.AddComponent<FireRangeView>().Set("meshFilter", range.AddComponent<MeshFilter>())))
                .Set("blueprints", blueprints)
                .Set("winUI", win.gameObject)
                .Set("loseUI", lose.gameObject)
                .Set("enemyController", new GameObject("Overmind").AddComponent<EnemyController>()
                    .Set("blueprintProvider", blueprints)
                    .Set("unitsFactory", factory)
                    .Set("commands", commands));
            // These points are handed to no field, so their Base starts as null and they are free.
            Point("Point A", -4, 4);
            Point("Point B", 4, -2);
        });
    }

    /// <summary>
    /// Looks the field up on the runtime type, public or not; an unknown name makes GetField return
    /// null, so SetValue throws, and a private field declared on a base class is not found.
    /// Returning the target lets calls chain.
    /// </summary>
    private static T Set<T>(this T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    /// <summary>
    /// An object with a collider: armies' are smaller than control points', bases' are bigger.
    /// </summary>
    private static GameObject Unit(string name, float radius)
    {
        var unit = new GameObject(name);
        unit.AddComponent<SphereCollider>().radius = radius;
        unit.AddComponent<SelectionHelper>();
        return unit;
    }

    /// <summary>
    /// Every vehicle starts with half a second of reload, so a new army fires about five 0.1-second
    /// frames after it gets a side, not at once.
    /// </summary>
    private static Army Army(GameObject unit, TextEffectController textEffects, params UnitBlueprint[] units)
    {
        var vehicles = new List<Vehicle>();
        foreach (var blueprint in units)
        {
            vehicles.Add(new Vehicle(blueprint, 0.5f));
        }

        return unit.AddComponent<Army>()
            .Set("vehicles", vehicles)
            .Set("renderers", new[] { unit.AddComponent<MeshRenderer>() })
            .Set("textEffects", textEffects);
    }

    private static Base Base(string name, bool isMain, BlueprintProvider blueprints, UnitFactory factory, TextEffectController textEffects, params UnitBlueprint[] units)
    {
        var unit = Unit(name, 1.2f);
        return unit.AddComponent<Base>()
            .Set("isMainBase", isMain)
            .Set("army", Army(unit, textEffects, units))
            .Set("blueprints", blueprints)
            .Set("unitFactory", factory);
    }

    private static ControlPoint Point(string name, float x, float z)
    {
        var point = new GameObject(name);
        point.transform.position = new Vector3(x, 0, z);
        point.AddComponent<SphereCollider>().radius = 1f;
        return point.AddComponent<ControlPoint>();
    }

    private static Button Button(string name, string label)
    {
        var button = new GameObject(name);
        // The label sits on the button's own object, where Program reads it with GetComponent and
        // ControlPanel with GetComponentInChildren, which includes the object itself.
        button.AddComponent<Text>().text = label;
        return button.AddComponent<Button>();
    }

    private static EnemyController.Command Command(CommandType type, int count, string id = "")
    {
        return new EnemyController.Command { Type = type, Count = count, Id = id };
    }
}
