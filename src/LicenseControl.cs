/*
 * Declares an empty MonoBehaviour that imports LSTools but holds no fields or methods.
 */
using LSTools;
using UnityEngine;

public class LicenseControl : MonoBehaviour
{
    
}
