/*
 * Represents one item that sits on a shelf until it is placed into a basket cell. Start records
 * its shelf parent and local pose; Set stores the cell, world pose and new parent, and SetBack
 * restores the recorded shelf pose and clears the cell, which is what IsSet checks. While it is
 * set and shaking, Update wobbles it about local z, and StopShaking snaps it back to the rotation
 * it was set with.
 */
using UnityEngine;
using ElvoDex;
public class PlaceableObject : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private Vector3Int size;

    private GridElement associatedGridElement;
    private Vector3 initialLocalPosition;

    // Rotation of the object when it was set
    // This is useful to restore the rotation if we make the object shake
    private Quaternion initialLocalRotation;
    private Quaternion setRotation;

    private Transform initialParent;


    [Header(" Shaking ")]
    private bool isShaking = false;
    private float randomOffset;

    private void Awake()
    {
        
    }

    private void OnDestroy()
    {
        
    }

    private void Start()
    {
        // A random phase between 0 and pi keeps objects from wobbling in step.
        randomOffset = Random.Range(0f, Mathf.PI);
        initialParent = transform.parent;
        initialLocalPosition = transform.localPosition;
        initialLocalRotation = transform.localRotation;
    }

    private void Update()
    {
        if (isShaking && IsSet())
        {
            Shake();
        }
    }

   

    public Vector3Int GetSize()
    {
        return size;
    }

    public int GetHeight()
    {
        return size.y;
    }

    public void Set(GridElement gridElement, Vector3 position, Quaternion rotation, Transform parent)
    {
        associatedGridElement = gridElement;
        transform.position = position;
        transform.rotation = rotation;

        setRotation = rotation;

        transform.SetParent(parent);
    }

    public GridElement GetAssociatedGridElement()
    {
        return associatedGridElement;
    }

    public void SetBack()
    {
        transform.SetParent(initialParent);
        transform.localPosition = initialLocalPosition;
        transform.localRotation = initialLocalRotation; 

        associatedGridElement = null;
    }

    public void StartShaking()
    {
        isShaking = true;
    }

    public void StopShaking()
    {
        if (!isShaking)
        {
            return;
        }

        isShaking = false;

        if (IsSet())
        {
            // World rotation is restored, matching how Set stored it; unset objects keep their
            // shelf rotation.
            transform.rotation = setRotation;
        }
    }

    private void Shake()
    {
        // Swings local z between -2 and 2 degrees at 20 radians per second, leaving x and y as
        // they are.
        transform.localEulerAngles = transform.localEulerAngles.With(z: 2f * Mathf.Sin(Time.time * 20f + randomOffset));
    }

    public bool IsSet()
    {
        return associatedGridElement != null;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, size);
    } 
}
