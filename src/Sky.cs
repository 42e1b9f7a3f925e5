/*
 * Copies target's position onto this object every frame, leaving rotation untouched.
 */
using UnityEngine;

public class Sky : MonoBehaviour
{

    [Header(" Settings ")]
    public Transform target;

    private void Start()
    {
        
    }

    private void Update()
    {
        transform.position = target.position;
    }
}
