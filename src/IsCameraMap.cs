/*
 * Defines no behaviour: Start and Update are empty, so attaching this component adds no runtime
 * logic.
 */
using UnityEngine;

public class IsCameraMap : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
