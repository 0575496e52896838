using UnityEngine;

/// <summary>
/// A floating text, such as a hit's damage: it rises and removes itself after its lifetime.
/// </summary>
public sealed class TextEffect : MonoBehaviour
{
    [SerializeField]
    private TextMesh textMesh;

    [SerializeField]
    private float lifetime = 1f;

    [SerializeField]
    private float speed = 1f;

    private float age;

    public void Show(string text, Vector3 position)
    {
        textMesh.text = text;
        transform.position = position;
    }

    private void Update()
    {
        age += Time.deltaTime;
        transform.position += Vector3.up * (speed * Time.deltaTime);
        if (age >= lifetime)
        {
            Destroy(gameObject);
        }
    }
}
