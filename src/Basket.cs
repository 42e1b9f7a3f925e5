using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A crate: width by height cells of size units, centred on the crate, each stacking items up to
/// maxHeight. Set items are parented under placeableObjectsParent.
/// </summary>
public class Basket : MonoBehaviour
{
    [Header(" Grid ")]
    [SerializeField] private int width;
    [SerializeField] private int height;
    [SerializeField] private int maxHeight;
    [SerializeField] private float size;

    [Header(" Elements ")]
    [SerializeField] private Transform placeableObjectsParent;

    private List<GridElement> gridElements;

    private Vector3 initialPosition;
    private Quaternion initialRotation;

    private void Awake()
    {
        // Cell centres sit half a cell above the crate floor, so an item one unit high rests on it.
        gridElements = new List<GridElement>();
        for (int x = 0; x < width; ++x)
        {
            for (int z = 0; z < height; ++z)
            {
                gridElements.Add(new GridElement(new Vector3(x - (width - 1) * 0.5f, 0.5f, z - (height - 1) * 0.5f) * size));
            }
        }
    }

    /// <summary>
    /// Taken from the shelf: remembers the shelf pose it goes back to.
    /// </summary>
    public void Select()
    {
        initialPosition = transform.position;
        initialRotation = transform.rotation;
    }

    /// <summary>
    /// Back on the shelf: rests exactly on the pose it was taken from.
    /// </summary>
    public void Unselect()
    {
        transform.position = initialPosition;
        transform.rotation = initialRotation;
    }

    public void StartShakingObjects()
    {
        for (int i = 0; i < placeableObjectsParent.childCount; ++i)
        {
            placeableObjectsParent.GetChild(i).GetComponent<PlaceableObject>().StartShaking();
        }
    }

    public void StopShakingObjects()
    {
        for (int i = 0; i < placeableObjectsParent.childCount; ++i)
        {
            placeableObjectsParent.GetChild(i).GetComponent<PlaceableObject>().StopShaking();
        }
    }

    public Vector3 GetInitialPosition()
    {
        return initialPosition;
    }

    public Quaternion GetInitialRotation()
    {
        return initialRotation;
    }

    public GridElement GetClosestGridElement(Vector3 worldPosition)
    {
        GridElement closestGridElement = null;
        float closestDistance = float.MaxValue;

        foreach (GridElement gridElement in gridElements)
        {
            float distance = Vector3.Distance(worldPosition, GetGridElementWorldPosition(gridElement));
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestGridElement = gridElement;
            }
        }
        return closestGridElement;
    }

    public int GetMaxHeight()
    {
        return maxHeight;
    }

    public int GetWidth()
    {
        return width;
    }

    public int GetHeight()
    {
        return height;
    }

    public float GetSize()
    {
        return size;
    }

    public Vector3 GetGridElementWorldPosition(GridElement gridElement)
    {
        return transform.position + transform.rotation * gridElement.localPosition;
    }

    public Transform GetPlaceableObjectsParent()
    {
        return placeableObjectsParent;
    }
}
