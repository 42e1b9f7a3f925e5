/*
 * A shelf container of PlaceableObjects: it tilts when selected or deselected, hands out its next
 * unplaced child, and reports what share of its starting children remain.
 */
using UnityEngine;

public class PlaceableObjectsBasket : MonoBehaviour
{
    [Header(" Elements ")]
    [SerializeField] private Transform placeableObjectsParent;


    private int initialPlaceableObjectsCount;

    private void Start()
    {
        initialPlaceableObjectsCount = placeableObjectsParent.childCount;
    }

    private void Update()
    {

    }

    public void Select()
    {
        LeanTween.cancel(gameObject);
        LeanTween.rotate(gameObject, new Vector3(-30f, 0f, 0f), 0.3f);
    }

    public void Deselect()
    {
        LeanTween.cancel(gameObject);
        LeanTween.rotate(gameObject, new Vector3(-10f, 0f, 0f), 0.3f);
    }

    public PlaceableObject GetPlaceableObject()
    {
        for (int i = 0; i < placeableObjectsParent.childCount; ++i)
        {
            PlaceableObject potentialPlaceableObject = placeableObjectsParent.GetChild(i).GetComponent<PlaceableObject>();
            if (!potentialPlaceableObject.IsSet())
            {
                return potentialPlaceableObject;
            }
        }
        return null;
    }

    public float GetCompletionPercent()
    {
        // Placed objects are reparented away, so the count drops: 4 children at start with 1
        // placed gives 3 / 4 = 0.75 left.
        return (float) placeableObjectsParent.childCount / initialPlaceableObjectsCount;
    }
}
