/*
 * Closes a menu panel, canvasPar, when a left click lands outside this object. With onBackGround
 * set, it closes on a click over this object instead. Pointer enter and exit keep track of whether
 * the pointer is over the object. Closing also hides canvasChil and the childMenu items. If the
 * panel has StoreScreen or GarageScreen, their cleanup methods are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickOverGameobject : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    public GameObject canvasPar;

    public GameObject canvasChil;
    private bool onPointerEnter;
    [SerializeField] private bool onBackGround;
    [SerializeField]
    private List<GameObject> childMenu;

    private void Update()
    {
        if (canvasPar && canvasPar.activeSelf && Input.GetMouseButtonDown(0))
        {
            // Closes for a click outside when onBackGround is false, or for a click inside when it
            // is true.
            if ((!onBackGround && !onPointerEnter) || (onBackGround && onPointerEnter))
            {
                SoundManager.Instance?.Play(0);
                OffMenu();
            }
        }
    }

    private void OnEnable()
    {

    }

    private void OffMenu()
    {
        UnSelect();
        onPointerEnter = !onBackGround;
        if (canvasChil)
        {
            canvasChil.SetActive(false);
            onPointerEnter = false;
        }
        canvasPar.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (canvasPar && !onPointerEnter)
        {
            SoundManager.Instance?.Play(0);
            UnSelect();
            canvasPar.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerEnter = false;
    }

    private void UnSelect()
    {
        // With an empty childMenu, the StoreScreen and GarageScreen handling is skipped as well.
        if (childMenu.Count <= 0)
            return;
        var storeScreen = canvasPar.GetComponent<StoreScreen>();
        if (storeScreen)
        {
            storeScreen.Dispose();
            storeScreen.Unselect();
        }
        var garageScreen = canvasPar.GetComponent<GarageScreen>();
        if (garageScreen)
        {
            garageScreen.UpdateChanges();
        }
        foreach (var item in childMenu)
        {
            item.SetActive(false);
        }
    }
}
