/*
 * Turns mouse or touch input into basket handling during play. While the game waits for a basket,
 * a press ray-casts onto basketMask, makes the hit Basket opaque and tweens it to
 * basketInUseTargetTransform; validation or level completion tweens it back with transparent
 * material. While filling, holding the button drags the next free object of the selected
 * PlaceableObjectsBasket onto the grid cell under the pointer, and in the removing state it pulls
 * placed objects back out. Static delegates announce each movement, placement, removal and state
 * switch to other scripts.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;


public class ObjectRaycaster : MonoBehaviour
{
    public delegate void OnBasketBackOnShelf();
    public delegate void OnBasketPreparedForFilling();
    public delegate void OnBasketStartedMoving();
    public delegate void OnFillingStateSet();
    public delegate void OnPlaceableObjectRemoved();
    public delegate void OnPlaceableObjectSet();
    public delegate void OnRemovingStateSet();

    public static OnBasketStartedMoving onBasketStartedMoving;
    public static OnBasketPreparedForFilling onBasketPreparedForFilling;
    public static OnBasketBackOnShelf onBasketBackOnShelf;
    public static OnPlaceableObjectSet onPlaceableObjectSet;
    public static OnPlaceableObjectRemoved onPlaceableObjectRemoved;
    public static OnRemovingStateSet onRemovingStateSet;
    public static OnFillingStateSet onFillingStateSet;

    [Header(" Settings ")]
    [SerializeField] private LayerMask basketMask;
    [SerializeField] private LayerMask placeableObjectsMask;
    enum PlacingState
    {
        Filling,
        Removing
    }
    private PlacingState placingState;
    private Camera mainCamera;

    [Header(" Basket Related ")]
    [SerializeField] private Transform basketInUseTargetTransform;
    private Basket currentBasket;

    [Header(" Placeable Objects Basket Related ")]
    private PlaceableObjectsBasket currentPlaceableObjectsBasket;

    [Header(" Rendering ")]
    [SerializeField] private Material basketHandlesMaterial;
    [SerializeField] private Material transparentPlasticMaterial;
    [SerializeField] private Material opaquePlasticMaterial;

    /// <summary>
    /// Grid cells already changed during the current press; it is cleared on each button-down, so a
    /// held drag adds or removes at most one object per cell until the button is released.
    /// </summary>
    private List<GridElement> usedGridElements = new List<GridElement>();

    private void Awake()
    {
        GameManager.onValidateBasketButtonClicked += SetCurrentBasketBackOnShelf;
        GameManager.onRemovePlaceableObjectButtonClicked += SwitchPlacingState;
        PlaceableObjectsBasketsParent.onPlaceableObjectsBasketSelected += PlaceableObjectsBasketSelectedCallback;
        // Level completion uses the int overload below, which ignores its argument and forwards to
        // the parameterless version.
        ElvoDex.UIManager.onLevelCompleteSet += SetCurrentBasketBackOnShelf;
    }

    private void OnDestroy()
    {
        GameManager.onValidateBasketButtonClicked -= SetCurrentBasketBackOnShelf;
        GameManager.onRemovePlaceableObjectButtonClicked -= SwitchPlacingState;
        PlaceableObjectsBasketsParent.onPlaceableObjectsBasketSelected -= PlaceableObjectsBasketSelectedCallback;
        ElvoDex.UIManager.onLevelCompleteSet -= SetCurrentBasketBackOnShelf;
    }

    private void Start()
    {
        // Camera.main is cached once, and every ray in this class starts from it.
        mainCamera = Camera.main;
        SetFillingState();
    }

    private void Update()
    {
        // Input is processed only while UIManager.IsGame() is true.
        if (ElvoDex.UIManager.IsGame())
        {
            ManageState();
        }
    }

    /// <summary>
    /// Each click of the remove button flips between filling and removing, and the basket's objects
    /// shake only in the removing state.
    /// </summary>
    private void SwitchPlacingState()
    {
        if (placingState == PlacingState.Filling)
        {
            SetRemovingState();
        }
        else
        {
            SetFillingState();
        }
    }

    private void SetFillingState()
    {
        placingState = PlacingState.Filling;
        onFillingStateSet?.Invoke();

        if (currentBasket != null)
        {
            currentBasket.StopShakingObjects();
        }
    }

    private void SetRemovingState()
    {
        placingState = PlacingState.Removing;
        onRemovingStateSet?.Invoke();

        if (currentBasket != null)
        {
            currentBasket.StartShakingObjects();
        }
    }

    private void ManageState()
    {
        switch (placingState)
        {
            case PlacingState.Filling:
                ManageFillingState();
                break;
            case PlacingState.Removing:
                ManageRemovingState();
                break;
        }
    }

    private void ManageRaycasting()
    {
        // Filling-state input depends on GameManager: basket choosing in WaitingForBasket, object
        // placing in FillingBasket, nothing in other states.
        switch (GameManager.instance.GetGameState())
        {
            case GameState.WaitingForBasket:
                ManageChooseBasketRaycasting();
                break;
            case GameState.FillingBasket:
                ManageFillingRaycasting();
                break;
        }
    }

    private void ManageFillingState()
    {
        ManageRaycasting();
    }

    private void ManageRemovingState()
    {
        // Removing needs a basket already in place, so it is ignored while a basket is still being
        // chosen.
        if (GameManager.instance.GetGameState() == GameState.FillingBasket)
        {
            ManageRemovingRaycasting();
        }
    }

    private void ManageRemovingRaycasting()
    {
        if (Input.GetMouseButtonDown(0))
        {
            usedGridElements.Clear();
        }

        if (Input.GetMouseButton(0))
        {
            TryRemovingObject();
        }
    }

    private void ManageChooseBasketRaycasting()
    {
        if (Input.GetMouseButton(0))
        {
            TrySelectingBasket();
        }
    }

    private void TrySelectingBasket()
    {
        RaycastHit hit;
        // When the ray misses, hit stays default and its collider is null, which the next check
        // relies on.
        Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100f, basketMask);

        // if nothing hit, return
        if (hit.collider == null)
        {
            return;
        }

        currentBasket = hit.collider.GetComponent<Basket>();
        currentBasket.Select();

        // Only the first child's renderer is swapped; element 0 becomes opaque plastic and element
        // 1 keeps the handles material.
        currentBasket.transform.GetChild(0).GetComponent<MeshRenderer>().materials = new Material[2]
        {
            opaquePlasticMaterial,
            basketHandlesMaterial
        };
        Debug.Log("Basket mat set to opaque");

        PrepareBasketForFilling();
    }

    private void PrepareBasketForFilling()
    {
        float transTime = 0.3f;

        // Cancelling first stops any running tween on the basket, so the move and rotate toward
        // the target do not fight an earlier return trip; onBasketPreparedForFilling fires only
        // when the rotation finishes after 0.3 seconds.
        LeanTween.cancel(currentBasket.gameObject);
        LeanTween.move(currentBasket.transform.gameObject, basketInUseTargetTransform.position, transTime);
        LeanTween.rotate(currentBasket.transform.gameObject, basketInUseTargetTransform.localEulerAngles, transTime)
            .setOnComplete(BasketReadyForFilling);

        onBasketStartedMoving?.Invoke();
    }

    private void SetCurrentBasketBackOnShelf(int none)
    {
        SetCurrentBasketBackOnShelf();
    }

    private void SetCurrentBasketBackOnShelf()
    {
        // Leaving the removing state first stops the shaking, so objects are back at their set
        // rotation before the basket travels.
        SetFillingState();

        if (currentBasket == null)
        {
            return;
        }

        float transTime = 0.3f;
        currentBasket.transform.GetChild(0).GetComponent<MeshRenderer>().materials = new Material[2]
        {
            transparentPlasticMaterial,
            basketHandlesMaterial
        };
        Debug.Log("Basket mat set to transparent");


        LeanTween.cancel(currentBasket.gameObject);
        LeanTween.move(currentBasket.transform.gameObject, currentBasket.GetInitialPosition(), transTime);
        LeanTween.rotate(currentBasket.transform.gameObject, currentBasket.GetInitialRotation().eulerAngles, transTime).setOnComplete(BasketBackOnShelf);

        onBasketStartedMoving?.Invoke();
    }

    private void BasketBackOnShelf()
    {
        onBasketBackOnShelf?.Invoke();
        // currentBasket stays set during the return tween and is cleared only when the basket
        // lands.
        currentBasket.Unselect();
        currentBasket = null;
    }

    private void BasketReadyForFilling()
    {
        onBasketPreparedForFilling?.Invoke();
    }

    private void ManageFillingRaycasting()
    {
        if (Input.GetMouseButtonDown(0))
        {
            usedGridElements.Clear();
        }

        if (Input.GetMouseButton(0))
        {
            TryPlacingObject();
        }
    }

    private void PlaceableObjectsBasketSelectedCallback(PlaceableObjectsBasket placeableObjectsBasket)
    {
        currentPlaceableObjectsBasket = placeableObjectsBasket;
        SetFillingState();
    }


    private void TryPlacingObject()
    {
        if (currentPlaceableObjectsBasket == null)
        {
            return;
        }

        // Objects are taken in the selected shelf basket's child order; null means every child is
        // already placed.
        PlaceableObject objectToPlace = currentPlaceableObjectsBasket.GetPlaceableObject();

        if (objectToPlace == null)
        {
            Debug.Log("All the objects of this basket are set");
            return;
        }

        RaycastHit hit;
        Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100f, basketMask);
        if (hit.collider == null)
        {
            return;
        }

        // The basket is hit only to find the cell nearest the pointer; the cell carries the
        // stacked height in heightValue.
        GridElement gridElement = currentBasket.GetClosestGridElement(hit.point);

        if (usedGridElements.Contains(gridElement))
        {
            // can not place more than 1 object on a grid element per frame
            return;
        }

        // Stacking must fit the basket: with heightValue 2, object height 1 and max height 3, the
        // sum 3 is allowed, while a height-2 object would be refused.
        if (gridElement.heightValue + objectToPlace.GetHeight() > currentBasket.GetMaxHeight())
        {
            // can not place the object because it sticks out of the basket
            return;
        }

        // check if placing the object would be out of bounds

        // grid bounds according to basket size
        float basketSizeX = currentBasket.GetWidth() * currentBasket.GetSize();
        float basketSizeZ = currentBasket.GetHeight() * currentBasket.GetSize();

        // Bounds are centred on zero in grid-local space: width 4 and size 1 give limits of -2 to
        // 2, so a 2-wide object on a cell at x 1.5 reaches 2.5 and is rejected.
        if (gridElement.localPosition.x - objectToPlace.GetSize().x * 0.5f < -basketSizeX * 0.5f ||
               gridElement.localPosition.x + objectToPlace.GetSize().x * 0.5f >  basketSizeX * 0.5f ||
               gridElement.localPosition.z - objectToPlace.GetSize().z * 0.5f < -basketSizeZ * 0.5f || 
               gridElement.localPosition.z + objectToPlace.GetSize().z * 0.5f >  basketSizeZ * 0.5f)
        {
            // object is out of bounds
            return;
        }

        int initialHeightValue = gridElement.heightValue;
        Vector3 objectPosition = currentBasket.GetGridElementWorldPosition(gridElement);
        // Raises the object along the basket's up axis by the current stack height, so a cell
        // holding height 2 places the next object two units up.
        objectPosition += currentBasket.transform.up * initialHeightValue;

        // check if an object currently exists at the desired location
        Collider[] overlappingColliders = Physics.OverlapBox(objectPosition, 0.49f * (Vector3)objectToPlace.GetSize(), currentBasket.transform.rotation);
        // The half-extents are 0.49 of the object size, a hair under half, so faces that merely
        // touch neighbours do not count; one collider inside the box is tolerated and two or more
        // block the placement.
        if (overlappingColliders.Length > 1)
        {
            Debug.Log("Overlap detected");
            return;
        }
        
        // set the object position
        objectToPlace.Set(gridElement, objectPosition, currentBasket.transform.rotation, currentBasket.GetPlaceableObjectsParent());

        // occupy grid space with the object height
        gridElement.heightValue += objectToPlace.GetHeight();

        // set grid element used
        usedGridElements.Add(gridElement);

        // notify of placement
        onPlaceableObjectSet?.Invoke();

        // stop shaking objects
        currentBasket.StopShakingObjects();

        Taptic.Light();
    }

    private void TryRemovingObject()
    {
        if (currentBasket == null)
        {
            return;
        }

        RaycastHit hit;
        // Removal casts only 20 units and only against placeableObjectsMask, hitting placed
        // objects directly rather than the basket.
        Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 20f, placeableObjectsMask);

        // if nothing hit, return
        if (hit.collider == null)
        {
            return;
        }

        PlaceableObject placeableObject = hit.collider.GetComponent<PlaceableObject>();

        // if hit is not a placeable object, return
        if (placeableObject == null || !placeableObject.IsSet())
        {
            // hit object was null or has no PlaceableObject component or is not set
            return;
        }

        GridElement gridElement = placeableObject.GetAssociatedGridElement();

        // can not remove from the same grid element more than one time per frame
        if (usedGridElements.Contains(gridElement))
        {
            return;
        }

        Debug.Log(gridElement.heightValue);

        // Lowers the cell's stack by the removed object's own height, reversing the increment made
        // at placement.
        gridElement.heightValue -= placeableObject.GetHeight();

        // make the object back as a child of the PlaceableObjectsBasket
        placeableObject.SetBack();

        // occupy grid collumn
        usedGridElements.Add(gridElement);

        // notify of removal
        onPlaceableObjectRemoved?.Invoke();

        Taptic.Light();
    }
}
