/*
 * Base purchasing singleton whose virtual methods do nothing here, except that BuyProductID stores
 * the product id and both callbacks in protected fields for subclasses. GetPriceLocalized returns
 * an empty string.
 */
using System;
using UnityEngine;

public class Purchaser : SingletonMonoBehaviour<Purchaser>
{
    protected string saveCurrentId = "";
    protected Action saveBuySuccess;
    protected Action saveBuyFailed;

    protected virtual void Start()
    {
    }

    public virtual void BuyProductID(string productId, Action buySuccess, Action buyFailed)
    {
        saveCurrentId = productId;
        saveBuySuccess = buySuccess;
        saveBuyFailed = buyFailed;
    }

    public virtual void RestorePurchases()
    {
    }

    public virtual string GetPriceLocalized(string id)
    {
        return "";
    }
}
