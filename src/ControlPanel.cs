/*
 * Rebuilds the project buttons on each Show: the old ones are destroyed, then each project gets a
 * prefab clone labelled with its ID and cost whose click hands it to the callback; null just
 * clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button for each project of the selection, and the selection's properties.
/// </summary>
public sealed class ControlPanel : MonoBehaviour
{
    [SerializeField]
    private Button buttonPrefab;

    [SerializeField]
    private Text properties;

    private readonly List<Button> buttons = new List<Button>();

    public void Show(ProjectBlueprint[] projects, Action<ProjectBlueprint> onSelected)
    {
        buttons.ForEach(button => Destroy(button.gameObject));
        buttons.Clear();
        if (projects == null)
        {
            return;
        }

        foreach (var project in projects)
        {
            var button = Instantiate(buttonPrefab);
            button.GetComponentInChildren<Text>().text = $"{project.ID} ({project.Cost})";
            // Each loop pass has its own project variable, so every button reports its own
            // project.
            button.onClick.AddListener(() => onSelected(project));
            buttons.Add(button);
        }
    }

    public void UpdateProperties(string text)
    {
        properties.text = text;
    }
}
