/*
 * Builds a flat XZ-plane ring mesh between two radii for the attached MeshFilter, rebuilding it at
 * start and on SetRange; Show and Hide toggle the whole object.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public sealed class FireRangeView : MonoBehaviour
{
    [SerializeField] MeshFilter meshFilter;

    [SerializeField] float minRadius = 1f;
    [SerializeField] float maxRadius = 2f;
    [SerializeField] float pointsPerUnit = 10f;
    [SerializeField] Vector3 offset = Vector3.zero;

    /// <summary>
    /// This attribute also lets the rebuild run from the inspector menu.
    /// </summary>
    [ContextMenu("Regenerate Mesh")]
    void Start()
    {
        meshFilter.mesh = RegenerateMesh(minRadius, maxRadius, pointsPerUnit);
    }

    public void SetRange(float minRange, float maxRange)
    {
        minRadius = minRange;
        maxRadius = maxRange;
        meshFilter.mesh = RegenerateMesh(minRadius, maxRadius, pointsPerUnit);
    }

    private Mesh RegenerateMesh(float minRange, float maxRange, float pointsPerUnit)
    {
        var circumference = maxRange * 2f * Mathf.PI;
        // The sample count follows the outer edge length: radius 2 at 10 per unit gives
        // ceil(125.66) = 126, and it is never fewer than 6.
        var optimalPointCount = Mathf.Max(6, Mathf.CeilToInt(circumference * pointsPerUnit));

        var points = new Vector3[optimalPointCount];

        for(var i = 0; i < optimalPointCount; ++i)
        {
            var angle = 2 * Mathf.PI * i / optimalPointCount;
            // These points lie on a unit circle and are scaled to each radius below.
            points[i] = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) + offset;
        }

        var meshGenerator = new MeshGenerator("fire_range");

        for(var i = 0; i < optimalPointCount; ++i)
        {
            var p1 = points[i];
            // Wrapping to index 0 closes the ring.
            var p2 = points[(i + 1) % points.Length];

            var p11 = p1 * maxRange;
            var p21 = p2 * maxRange;

            var p12 = p2 * minRange;
            var p22 = p1 * minRange;

            // Outer corners get V 1 and inner corners V 0, so V runs across the band.
            meshGenerator.AddTexturedQuad(
                p21, p11, p22, p12,
                Vector3.up, Vector3.up, Vector3.up, Vector3.up,
                new Vector2(1, 1), new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, 0)
            );
        }

        return meshGenerator.Generate(true, false);
    }
    private void Reset()
    {
        // Unity calls Reset when the component is added, which fills in the reference.
        meshFilter = GetComponent<MeshFilter>();
    }

    public void Show(bool needShow = true)
    {
        gameObject.SetActive(needShow);
    }

    public void Hide()
    {
        Show(false);
    }
}
