/*
 * Toggles a RectTransform between two containers on each button press. When isZoomOut is true it
 * is reparented under ZoomOutRef's parent, otherwise under ZoomInRef's parent. Its four edges are
 * then set to 0 and the flag flips.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

public class UIZoomScreen : MonoBehaviour {

	[SerializeField]
	private Button btnZoom;

    [SerializeField]
    private RectTransform ZoomObj;

    [SerializeField]
    private RectTransform ZoomOutRef;

	[SerializeField]
    private RectTransform ZoomInRef;

	[SerializeField]
    public bool isZoomOut;

    [SerializeField]
    private CanvasWebViewPrefab webView;

    void Start () 
    {
		btnZoom.onClick.AddListener(ZoomScreen);
	}

    public void ZoomScreen()
    {

		if(isZoomOut)
		{
			ZoomObj.transform.SetParent( ZoomOutRef.transform.parent );
		}
		else
		{
			ZoomObj.transform.SetParent( ZoomInRef.transform.parent  );
		}

		ZoomObj.SetBottom(0);
		ZoomObj.SetTop(0);
		ZoomObj.SetRight(0);
		ZoomObj.SetLeft(0);

		// Flipped after moving, so the next press takes the other branch.
		isZoomOut = !isZoomOut;
    }
}
