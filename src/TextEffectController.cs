/*
 * Each Show spawns a new text effect prefab instance showing the text at position.
 */
using UnityEngine;

public sealed class TextEffectController : ScriptableObject
{
    [SerializeField]
    private TextEffect textEffectPrefab;
    
    public void Show(string text, Vector3 position)
    {
        var effect = Instantiate(textEffectPrefab);
        effect.Show(text, position);
    }
}
