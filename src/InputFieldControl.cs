/*
 * Adds Tab and Shift+Tab navigation between the InputFields found under this object in Start, in
 * hierarchy order. On each Tab press, the focused field's index is looked up, moved one step
 * forward or back, and that field is selected. Stepping past either end keeps the current field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldControl : MonoBehaviour
{
    List<InputField> listInput = new List<InputField>();

    int currentfield = -1;
    void Start()
    {
        currentfield = -1;
        foreach (var item in GetComponentsInChildren<InputField>())
        {
            listInput.Add(item);
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Returns −1 when no field is focused. In that case Tab selects field 0, while
            // Shift+Tab gives −2, falls back to −1 and selects nothing.
            currentfield = CheckCurInput();

            var reverse = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            NextField(reverse ? -1 : 1);

            if (currentfield >= 0 && currentfield < listInput.Count)
            {
                listInput[currentfield].Select();
            }
        }   
    }

    int CheckCurInput()
    {
        int count = -1;
        foreach (var item in listInput)
        {
            count += 1;
            if(item.isFocused)
            {
                return count;
            }
        }

        return -1;
    }

    void NextField(int value)
    {
        // Out-of-range steps are undone. For example, on the last of four fields (index 3), Tab
        // gives 4, which reverts to 3.
        int count = currentfield + value;
        if (count >= listInput.Count || count < 0)
        {
            currentfield = count - value;
        }
        else
        {
            currentfield = count;
        }
    }
}
