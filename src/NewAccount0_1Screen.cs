using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation token step; the token is returned exactly as typed.
/// </summary>
public class NewAccount0_1Screen : MonoBehaviour
{
    [SerializeField] private InputField inputToken;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public string GetToken()
    {
        return inputToken.text;
    }

    public bool CheckField()
    {
        // Whitespace-only input passes this check.
        if (string.IsNullOrEmpty(inputToken.text))
            return false;
        return true;
    }
}
