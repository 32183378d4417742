/*
 * Two buttons choose a gender. Each click selects its own button, puts the other button's pressed
 * sprite on that other button and stores the choice. GetGender returns 1 for male, the default,
 * and 0 for female.
 */
using RBLib.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

public class NewAccount2_0Screen : MonoBehaviour
{
    [SerializeField] private Button male, female;
    private bool isMale = true;
    void OnEnable()
    {
    }

    void Start()
    {
        male.onClick.AddListener(() =>
        {
            male.Select();
            female.image.sprite = female.spriteState.pressedSprite;
            isMale = true;
        });
        female.onClick.AddListener(() =>
        {
            female.Select();
            male.image.sprite = male.spriteState.pressedSprite;
            isMale = false;
        });
    }
    public int GetGender()
    {
        if (!isMale)
            return 0;
        else
            return 1;
    }
}
