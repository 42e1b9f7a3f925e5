/*
 * Manages the row of shelf baskets along the bottom of the screen. Start spaces its children 5
 * units apart on x. A drag that begins in the lower third of the screen slides the row, eased
 * toward the target each frame, and a short tap on a basket selects it and broadcasts it through
 * onPlaceableObjectsBasketSelected. Each placement or removal recomputes overall progress for the
 * UI bar.
 */
using UnityEngine;
using ElvoDex;

public class PlaceableObjectsBasketsParent : MonoBehaviour
{
    public delegate void OnPlaceableObjectsBasketSelected(PlaceableObjectsBasket selectedBasket);
    
    public static OnPlaceableObjectsBasketSelected onPlaceableObjectsBasketSelected;

    [Header(" Settings ")]
    [SerializeField] private float sensitivity;

    private float clickedMouseX;
    private float clickedScrollX;
    private bool scrolling;

    private Vector3 targetPosition;


    [Header(" Basket Selection " )]
    [SerializeField] private float clickDetectionThreshold;
    [SerializeField] private LayerMask placeableObjectsBasketMask;

    private PlaceableObjectsBasket currentBasket;
    private PlaceableObjectsBasket potentialSelectedBasket;

    private float basketSelectionTimer;

    private Camera mainCamera;

    private bool canScroll = true;

    private void Awake()
    {
        ObjectRaycaster.onPlaceableObjectSet += UpdateCompletionPercent;
        ObjectRaycaster.onPlaceableObjectRemoved += UpdateCompletionPercent;
    }

    private void OnDestroy()
    {
        ObjectRaycaster.onPlaceableObjectSet -= UpdateCompletionPercent;
        ObjectRaycaster.onPlaceableObjectRemoved -= UpdateCompletionPercent;
    }

    private void Start()
    {
        mainCamera = Camera.main;
        targetPosition = transform.position;
        PlaceBaskets();
    }

    [NaughtyAttributes.Button]
    private void PlaceBaskets()
    {
        // Positions derive from the first child, so child 0 sets the origin and the others follow
        // in sibling order.
        Vector3 firstBasketPosition = transform.GetChild(0).position;

        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).position = firstBasketPosition + i * Vector3.right * 5f;
        }
    }

    private void Update()
    {
        if (!canScroll)
        {
            return;
        }

        ManageScrolling();

        // change the position of the entire panel with respect to X
        transform.position = Vector3.Lerp(transform.position, targetPosition, 0.05f);

        ManageBasketSelection();
    }

    private void UpdateCompletionPercent()
    {
        float totalCompletionPercent = 0f;
        for (int i = 0; i < transform.childCount; ++i)
        {
            PlaceableObjectsBasket placeableObjectsBasket = transform.GetChild(i).GetComponent<PlaceableObjectsBasket>();
            totalCompletionPercent += placeableObjectsBasket.GetCompletionPercent();
        }
        // Averages the remaining fractions and reports the filled share: two baskets with 0.5 and
        // 1.0 left average 0.75, so the bar gets 0.25.
        totalCompletionPercent /= transform.childCount;
        UIManager.updateProgressBarDelegate?.Invoke(1f - totalCompletionPercent);
    }

    private void ManageScrolling()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // check if scroll possible
            if (Input.mousePosition.y < Screen.height / 3)
            {
                // register reference clicked values
                clickedMouseX = Input.mousePosition.x;
                clickedScrollX = transform.position.x;
                scrolling = true;
            }
        }
        else if (Input.GetMouseButton(0) && scrolling)
        {
            // magic scroll value
            float newX = (Input.mousePosition.x - clickedMouseX) * sensitivity / Screen.width;
          
            // change the position value based on scroll value
            newX = clickedScrollX + newX;

            // clamp the new X value
            // to -(numberOfItems - 1) * itemGap
            float minX = -(transform.childCount - 1) * 5;

            // The offset is relative to where the press started: pointer travel, scaled by
            // sensitivity over screen width, is added to the row's x at that moment, so a
            // full-width drag moves sensitivity units. Clamping to [-(children - 1) * 5, 0] keeps
            // the first and last basket reachable; with 4 baskets the range is -15 to 0.
            newX = Mathf.Clamp(newX, minX, 0f);

            // Only x changes; y and z keep the row's current values.
            targetPosition = transform.position.With(x: newX);
        }
        else if (Input.GetMouseButtonUp(0) && scrolling)
        {
            // stop scrolling
            scrolling = false;
        }
    }

    private void ManageBasketSelection()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Start of basket pressed callback

            RaycastHit hit;
            Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100f, placeableObjectsBasketMask);

            // if nothing hit, return
            if (hit.collider == null)
            {
                return;
            }

            potentialSelectedBasket = hit.collider.GetComponent<PlaceableObjectsBasket>();
            // The press time is stored here and turned into a duration on release.
            basketSelectionTimer = Time.time;
        } 
        else if (Input.GetMouseButtonUp(0) && potentialSelectedBasket != null)
        {
            // A release counts as a tap only if the press lasted no longer than
            // clickDetectionThreshold seconds, which keeps a scroll drag from selecting the basket
            // it started on.
            basketSelectionTimer = Time.time - basketSelectionTimer;
            // End of basket pressed callback

            if (basketSelectionTimer > clickDetectionThreshold)
            {
                // Selection date elapsed
                potentialSelectedBasket = null;
                return;
            }

            // Selection of basket

            // Deselect previous basket if it exists
            DeselectCurrentBasket();
            currentBasket = potentialSelectedBasket;
            currentBasket.Select();

            onPlaceableObjectsBasketSelected?.Invoke(currentBasket);
        }
    }

    private void DeselectCurrentBasket()
    {
        if (currentBasket != null)
        {
            currentBasket.Deselect();
        }
    }
}
