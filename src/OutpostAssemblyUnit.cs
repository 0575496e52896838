using UnityEngine;

public sealed class OutpostAssemblyUnit : MonoBehaviour
{
    [SerializeField]
    private Army army;

    [SerializeField]
    private UnitFactory unitFactory;

    public Faction Faction { get; private set; }

    [SerializeField]
    private float speed = 1f;

    private ControlPoint targetPoint;

    public void Init(Faction faction, ControlPoint point)
    {
        Faction = faction;
        targetPoint = point;

        if(point == null)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        ProcessMove();
    }

    private void ProcessMove()
    {
        var delta = targetPoint.transform.position - transform.position;
        var step = speed * Time.deltaTime;

        // Squared lengths are compared so no square root is needed; e.g. speed 2 and deltaTime 0.5
        // give step 1, so a remaining distance of 0.8 (0.64 < 1) snaps onto the point instead of
        // overshooting.
        if(delta.sqrMagnitude < step * step)
        {
            transform.position = targetPoint.transform.position;

            // An unoccupied point gets an outpost for this unit's faction; an occupied one just
            // removes the unit.
            if(targetPoint.Base == null)
            {
                unitFactory.CreateOutpost(Faction, targetPoint);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            transform.position += delta.normalized * step;
            // Heading uses only the x and z components, so height differences don't change the
            // army's facing.
            float angle = Utils.GetAngle(new Vector2(delta.x, delta.z));
            army.SetAngle(angle);
        }
    }
}
