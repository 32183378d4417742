/*
 * On start, sizes the attached RawImage to its parent through the SizeToParent extension.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class PreserveAspectRawImage : MonoBehaviour
{
    void Start()
    {
        GetComponent<RawImage>().SizeToParent();
    }
}
