/*
 * In Awake, enables or disables its GameObject from AppConfig.USE_MAP_BOX. An object set to Mapbox
 * stays active only when the flag is true, and one set to OnlineMap only when it is false.
 */
using AsyncOperationLoader.Preset;
using UnityEngine;

public class AutoActiveMapByConfig : MonoBehaviour
{
    private enum MapType
    {
        OnlineMap,
        Mapbox
    }

    [SerializeField] private MapType _mapType;

    private void Awake()
    {
        switch (_mapType)
        {
            case MapType.OnlineMap:
                gameObject.SetActive(!AppConfig.USE_MAP_BOX);
                break;
            case MapType.Mapbox:
                gameObject.SetActive(AppConfig.USE_MAP_BOX);
                break;
        }
    }
}
