using UnityEngine;

/// <summary>
/// Marks the selection, or a selected control point, by following it with this object; for an army
/// it also shows the fire range ring.
/// </summary>
public sealed class SelectionView : MonoBehaviour
{
    [SerializeField]
    private FireRangeView fireRangeView;

    private Transform target;

    public void SetSelection(SelectionHelper selection)
    {
        SetObject(selection == null ? null : selection.transform);
        var officer = selection == null ? null : selection.GetComponent<Officer>();
        if (officer != null)
        {
            fireRangeView.SetRange(officer.Radius, officer.FireRange);
            fireRangeView.Show();
        }
    }

    public void SetObject(Transform newTarget)
    {
        target = newTarget;
        fireRangeView.Hide();
        Update();
    }

    private void Update()
    {
        gameObject.SetActive(target != null);
        if (target == null)
        {
            fireRangeView.Hide();
            return;
        }

        transform.position = target.position;
        fireRangeView.transform.position = target.position;
    }
}
