using UnityEngine;

/// <summary>
/// The wind effect around the rider on screen: shown while it is enabled and the bike is moving.
/// </summary>
public class PlayerWindComponent : MonoBehaviour
{
    [SerializeField]
    private GameObject windEffect;

    private BikePlayer bikePlayer;
    private bool isEnabled;

    private void Awake()
    {
        bikePlayer = GetComponent<BikePlayer>();
    }

    public void EnableEffect(bool enable)
    {
        isEnabled = enable;
        UpdateEffect();
    }

    private void Update()
    {
        UpdateEffect();
    }

    private void UpdateEffect()
    {
        bool show = isEnabled && bikePlayer != null && bikePlayer.Speed > 0;
        if (windEffect != null && windEffect.activeSelf != show)
            windEffect.SetActive(show);
    }
}
