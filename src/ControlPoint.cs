using UnityEngine;

/// <summary>
/// A place for a base; free while Base is null, which it is again once its base is destroyed.
/// </summary>
public sealed class ControlPoint : MonoBehaviour
{
    public Base Base { get; private set; }

    public void PlaceBase(Base newBase)
    {
        Base = newBase;
    }
}
