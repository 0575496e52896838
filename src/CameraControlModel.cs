using System;
using UnityEngine;

/// <summary>
/// Hands the mouse position on for a left click.
/// </summary>
public sealed class CameraControlModel
{
    private readonly Action<Vector2> onPointSelect;

    public CameraControlModel(Action<Vector2> onPointSelect)
    {
        this.onPointSelect = onPointSelect;
    }

    public void Process()
    {
        if (Input.GetMouseButtonDown(0))
        {
            onPointSelect(Input.mousePosition);
        }
    }
}
