using UnityEngine;

/// <summary>
/// One cell of a crate: its centre in the crate's local space and the height already stacked on it,
/// in grid units.
/// </summary>
public class GridElement
{
    public int heightValue;
    public Vector3 localPosition;

    public GridElement(Vector3 localPosition)
    {
        this.localPosition = localPosition;
    }
}
