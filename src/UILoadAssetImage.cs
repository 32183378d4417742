/*
 * Loads a sprite by path into an Image and keeps the image hidden until a Sprite arrives. Load
 * unloads any previous loader before creating a new one, so the component owns one load at a time.
 * OnComplete passes the loader's asset to OnSetAsset, which shows the image and can resize it.
 * Awake loads on its own only when awakeOnLoad is set.
 */
using UnityEngine;
using UnityEngine.UI;
using OniUI;
using UniRx;

public class UILoadAssetImage : MonoBehaviour {

    [SerializeField]
    bool awakeOnLoad;

    [SerializeField]
    string loadPath;

    [SerializeField]
    bool setNativeSize;

    [SerializeField]
    public Image image;

    AssetImageLoaderBase loadInstance;

	void Awake () {
		// The image is hidden only when no sprite is preassigned, so an editor-set placeholder
		// stays visible.
		if(image != null && image.sprite == null){
			image.enabled = false;
		}
        if (awakeOnLoad)
            Load();
	}

    public void Set(string loadPath)
    {
        this.loadPath = loadPath;
        Load();
    }

    public void Set(Sprite sprite)
    {
        // Assigns directly without touching enabled, so an image hidden by Awake or Load stays
        // hidden.
        image.sprite = sprite;
    }

    void Load()
    {
		if(image != null){
			image.enabled = false;
		}

        if (loadInstance != null)
        {
            loadInstance.Unload();
            loadInstance = null;
        }
        loadInstance = new SelectableAssetImageLoader() {
            onComplete = OnComplete
        };
		// The loader is created even without an image, but a load is issued only when an image
		// exists.
		if( image != null ){
        	loadInstance.Load<Sprite>(loadPath);
		}
    }

    void OnComplete()
    {
        OnSetAsset(loadInstance.asset);
    }

    void OnSetAsset(Object originAsset)
    {
        if (originAsset == null)
            return;

        // A non-sprite asset leaves the image hidden.
        if (originAsset as Sprite && image != null)
        {
			image.enabled = true;
            image.sprite = originAsset as Sprite;
            if(setNativeSize)
                image.SetNativeSize();
        }
    }

    void OnDestroy()
    {
        if(loadInstance != null){
            loadInstance.Unload();
            loadInstance = null;
        }
    }
}
