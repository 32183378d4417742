/*
 * Empty Purchaser subclass that inherits all of the base behaviour unchanged.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class PurchaserControl : Purchaser
{
}
