/*
 * Exposes the Windows common-dialog GetOpenFileName function from Comdlg32.dll, which shows a
 * native open-file dialog; ImagePicker calls it through GetOpenFileName1.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class DllTest
{

    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    public static bool GetOpenFileName1([In, Out] OpenFileName ofn)
    {
        return GetOpenFileName(ofn);
    }
}
