/*
 * Every frame after movement, sets the object's forward axis to point directly away from the main
 * camera.
 */
using UnityEngine;

public class BillboardObject : MonoBehaviour
{
    void Start()
    {

    }

    void LateUpdate()
    {
        this.transform.forward = -(Camera.main.transform.position - this.transform.position).normalized;
    }
}
