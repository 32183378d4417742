using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Keeps a map marker turned toward the map camera while staying upright.
/// </summary>
public class ControlMarker : MonoBehaviour
{
    private RawImage image;
    public Transform cam;
    // Start is called before the first frame update
    void Start()
    {
        // Only the first object carrying IsCameraMap is used; if none exists this throws, and
        // Update does nothing while cam is unset.
        cam = FindObjectOfType<IsCameraMap>().transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (cam)
        {
            this.transform.LookAt(cam);
            Vector3 rot = this.transform.eulerAngles;
            // Zeroing pitch keeps the marker vertical and only yaws it toward the camera.
            rot.x = 0;
            this.transform.eulerAngles = rot;
        }
      
    }
    public void SetMarker(Texture2D texture)
    {
       if (image == null) image = GetComponentInChildren<RawImage>();
       image.texture = texture;
    }
}
