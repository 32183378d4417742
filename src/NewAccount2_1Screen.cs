using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Height and weight step.
/// </summary>
public class NewAccount2_1Screen : MonoBehaviour
{
    [SerializeField] private Dropdown dpheight, dpWeight;

    private bool isMale = true;

    // Start is called before the first frame update
    void Start()
    {
        MyUtils.AddDataDropdown(dpheight, 120, 220, false);
        MyUtils.AddDataDropdown(dpWeight, 30, 150, false);

        // Index 46 gives 165 and index 36 gives 65; index 0 is the blank entry.
        dpheight.value = 46;
        dpWeight.value = 36;
    }
    public int GetHeight()
    {
        int number = 0;
        // Without options this returns 0 instead of indexing an empty list.
        if (dpheight.options.Count > 0)
            Int32.TryParse(dpheight.options[dpheight.value].text, out number);
        return number;
    }
    public int GetWeight()
    {
        int number = 0;
        if (dpWeight.options.Count > 0)
            Int32.TryParse(dpWeight.options[dpWeight.value].text, out number);
        return number;
    }
}
