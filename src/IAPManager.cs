/*
 * Handles subscription purchases per platform and keeps the user's premium state in step with the
 * store. On Android and iOS a purchase goes through the Unity IAP store controller.
 * ProcessPurchase pulls the token or receipt out of the receipt JSON and posts it to the server,
 * which refreshes user info and calls the stored onComplete once. On Windows and Mac, the server
 * registration may return a payment URL, which runs through the payment provider before the plan
 * is registered again. SyncSubscriptionData runs when the store is initialized; it re-posts the
 * receipt or cancels on the server when the store and RuntimeData.isPremium disagree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx.Async;
using Networking;
using Networking.Schemas;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : SingletonMonoBehaviour<IAPManager>, IStoreListener
{
    [SerializeField] private GameObject loadingPanel;

    /// <summary>
    /// Set only in OnInitialized; mobile purchases and SyncSubscriptionData use it.
    /// </summary>
    private IStoreController m_StoreController;

    /// <summary>
    /// Callback from the latest BuySubscription; each success path calls it once and then clears
    /// it, so a later sync does not call it again.
    /// </summary>
    Action<string> onComplete;
    /// <summary>
    /// Store product ID of the plan being bought; when empty, SyncSubscriptionData falls back to
    /// the first plan's ID.
    /// </summary>
    private string currentSubscriptionProductId;
    /// <summary>
    /// Web payment provider for desktop; if none is assigned, Start looks for a
    /// GMOPaymentController among the children.
    /// </summary>
    public IPayment paymentProvider;

    void Start()
    {
        if (paymentProvider == null)
        {
            paymentProvider = GetComponentInChildren<GMOPaymentController>();
        }

        InitializePurchasing();
    }


    void InitializePurchasing()
    {
    }

    /// <summary>
    /// Picks the plan's product ID for the current platform and starts a store purchase. The
    /// loading panel stays up until the server request started by ProcessPurchase finishes, or
    /// until OnPurchaseFailed hides it.
    /// </summary>
    public void BuySubscription(Plan subscriptionPlan, Action<string> onComplete)
    {
        this.onComplete = onComplete;
        Debug.LogError("BuySubscription: " + currentSubscriptionProductId);
        switch (RuntimeData.RuntimePlatform)
        {
            case Platforms.Android:
                currentSubscriptionProductId = subscriptionPlan.android;
                break;
            case Platforms.iOS:
                currentSubscriptionProductId = subscriptionPlan.ios;
                break;
            // Desktop has no store purchase: it registers the plan ID with the server and returns
            // before InitiatePurchase.
            case Platforms.Win:
            case Platforms.Mac:
                var postObject = new PostSubscriptionRegisterRequest.PostObject()
                {
                    Id = subscriptionPlan.id
                };
                RequestRegisterSubscriptionPc(postObject).Forget();
                return;
        }

        m_StoreController.InitiatePurchase(currentSubscriptionProductId);
        loadingPanel.SetActive(true);
    }

    public void CancelSubscription()
    {
        // Passes the cancellation to a yes/no popup as its action, so nothing is cancelled here
        // directly.
        var popup = UIPopupManager
            .CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプションを解約します。よろしいでしょうか。",
                async () => { await _CancelSubscription(); })
            .SetTitle("サブスクリプションの解約");
    }

    /// <summary>
    /// Cancels on the server using the platform type that matches the runtime platform and then
    /// refreshes user info. On any other platform it returns false without a call.
    /// </summary>
    private async UniTask<bool> _CancelSubscription()
    {
        bool isCancelSubscription = false;
        switch (RuntimeData.RuntimePlatform)
        {
            case Platforms.Android:
                isCancelSubscription =
                    await Api.Store.CancelSubscription(PatchSubscriptionCancelRequest.PlatformType.Android);
                // User info is refreshed whether or not the cancel succeeded.
                await Api.User.GetUserInfo();
                break;
            case Platforms.iOS:
                isCancelSubscription =
                    await Api.Store.CancelSubscription(PatchSubscriptionCancelRequest.PlatformType.IOS);
                await Api.User.GetUserInfo();
                break;
            case Platforms.Win:
            case Platforms.Mac:
                isCancelSubscription =
                    await Api.Store.CancelSubscription(PatchSubscriptionCancelRequest.PlatformType.PC);
                await Api.User.GetUserInfo();
                break;
        }

        return isCancelSubscription;
    }

    /// <summary>
    /// Unity IAP calls this once the store is ready. The controller is stored before the sync,
    /// because SyncSubscriptionData reads products from it.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("In-App Purchasing successfully initialized");
        m_StoreController = controller;
        SyncSubscriptionData();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log(string.Format("In-App Purchasing initialize failed: {0}", error));
    }

    /// <summary>
    /// Returning Complete tells the store the purchase is finished at once, while the server post
    /// runs on without being awaited.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var product = args.purchasedProduct;
        Debug.Log("Purchase Complete - Product: " + product.definition.id);

        switch (RuntimeData.RuntimePlatform)
        {
            case Platforms.Android:
                // Google receipts nest JSON inside strings: the receipt's Payload holds JSON whose
                // json field holds the purchase data with the token, so it is parsed three times.
                AndroidReceiptInfo androidReceiptInformation =
                    JsonUtility.FromJson<AndroidReceiptInfo>(JsonUtility
                        .FromJson<AndroidReceiptPayload>(JsonUtility.FromJson<Receipt>(args.purchasedProduct.receipt).Payload)
                        .json);
                
                // First throws if no plan's android ID matches the purchased product.
                var postAndroidObject = new PostAndroidSubscription.PostObject()
                {
                    Id = RuntimeData.subscriptionPlans.First(x => x.android == product.definition.id)
                        .id,
                    subscriptionId = product.definition.id,
                    token = androidReceiptInformation.purchaseToken
                };
                RequestAndroidSubscriptionToServer(postAndroidObject).Forget();
                break;
            case Platforms.iOS:
                // On iOS the Payload string itself is sent as the receipt.
                Receipt receiptInformation = JsonUtility.FromJson<Receipt>(args.purchasedProduct.receipt);

                var postIOSObject = new PostIosSubscription.PostObject()
                {
                    Id = RuntimeData.subscriptionPlans.First(x => x.ios == product.definition.id).id,
                    receipt = receiptInformation.Payload
                };

                RequestIosSubscriptionToServer(postIOSObject, product.definition.id).Forget();
                break;
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Desktop flow: if registration is not yet successful and comes with a payment URL, the user
    /// pays in the web view. If the payment status then reports true, the plan is registered again
    /// and user info is refreshed on success. The loading panel is hidden only when the first
    /// registration returned a result.
    /// </summary>
    private async UniTask RequestRegisterSubscriptionPc(PostSubscriptionRegisterRequest.PostObject postObject)
    {
        Debug.Log($"Inapp RequestRegisterSubscriptionPc - id: {postObject.Id}");
        PaymentInfo result = await Api.Store.RegisterSubscription(postObject);
        if (result != null)
        {
            if (!result.success && !string.IsNullOrEmpty(result.paymentUrl))
            {
                // Returns once the payment page has reached its completion address and the view is
                // closed.
                await paymentProvider.StartPayment(result.paymentUrl);
                object paymentSuccess = await paymentProvider.UpdateTransaction();
                // UpdateTransaction returns an object; only a bool result is acted on, and
                // anything else skips both popups.
                if (paymentSuccess is bool)
                {
                    if ((bool)paymentSuccess)
                    {
                        var postOb = new PostSubscriptionRegisterRequest.PostObject()
                        {
                            Id = postObject.Id
                        };
                        var resultRegsiter = await paymentProvider.Payment(postOb);
                        if (resultRegsiter != null)
                        {
                            if (resultRegsiter.success)
                            {
                                await Api.User.GetUserInfo();
                                var popup = UIPopupManager
                                    .CreatePopup<UIPopupBase>("お支払いが完了しました。", null)
                                    .SetTitle("クレジットカード決済完了");
                            }
                        }
                    }
                    else
                    {
                        var popup = UIPopupManager
                            .CreatePopup<UIPopupBase>("入力したクレジットカードは正しくありません。ご確認ください。", null)
                            .SetTitle("クレジットカード入力");
                    }
                }
            }

            // onComplete fires only while RuntimeData.isPremium is set, whether it was set by this
            // payment or earlier, and is cleared after one call.
            if (RuntimeData.isPremium)
            {
                if (onComplete != null)
                {
                    onComplete(postObject.Id.ToString());
                    onComplete = null;
                }
            }

            loadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// JsonUtility maps JSON keys to fields by name, so the field names in these classes must match
    /// the receipt keys exactly.
    /// </summary>
    [Serializable]
    public class Receipt
    {
        public string Payload;
    }

    [Serializable]
    public class AndroidReceiptPayload
    {
        public string json;
    }

    [Serializable]
    public class AndroidReceiptInfo
    {
        public string orderId;
        public string packageName;
        public string productId;
        public string purchaseToken;
    }

    /// <summary>
    /// Posts the Android purchase token. On success it refreshes user info and fires onComplete
    /// once with the product ID. A failure shows a popup only for the already-used message and only
    /// while the loading panel is active, as it is after BuySubscription. The panel is hidden
    /// either way.
    /// </summary>
    private async UniTask RequestAndroidSubscriptionToServer(PostAndroidSubscription.PostObject postObject)
    {
        Debug.Log(
            $"Inapp RequestAndroidSubscriptionToServer - id: {postObject.Id} - subscriptionId: {postObject.subscriptionId}");
        var (result, error) = await Api.Store.SubscriptionAndroid(postObject);
        if (result)
        {
            await Api.User.GetUserInfo();
            if (onComplete != null)
            {
                onComplete(postObject.subscriptionId);
                onComplete = null;
            }
        }
        else
        {
            if (loadingPanel.activeSelf && error.Equals("This subscription is used by another user"))
            {
                var popup = UIPopupManager
                    .CreatePopupByName<UIPopupBase>("PopupOnlyOK", "エラーが発生し、課金できませんでした。", null)
                    .SetTitle("お支払い確認");
            }
        }

        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Same flow as the Android request; the product ID is passed in separately for onComplete.
    /// </summary>
    private async UniTask RequestIosSubscriptionToServer(PostIosSubscription.PostObject postObject,
        string subscriptionId)
    {
        Debug.Log($"Inapp RequestIosSubscriptionToServer: {subscriptionId}");
        var (result, error) = await Api.Store.SubscriptionIos(postObject);
        if (result)
        {
            await Api.User.GetUserInfo();
            if (onComplete != null)
            {
                onComplete(subscriptionId);
                onComplete = null;
            }
        }
        else
        {
            if (loadingPanel.activeSelf && error.Equals("This subscription is used by another user"))
            {
                var popup = UIPopupManager
                    .CreatePopupByName<UIPopupBase>("PopupOnlyOK", "エラーが発生し、課金できませんでした。", null)
                    .SetTitle("お支払い確認");
            }
        }

        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Hides the loading panel shown by BuySubscription; onComplete stays set for a later success.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("Purchase failed - Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.id, failureReason));

        loadingPanel.SetActive(false);
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing
        // this reason with the user to guide their troubleshooting actions.
    }

    /// <summary>
    /// SubscriptionManager reads subscription details from the receipt and throws
    /// StoreSubscriptionInfoNotSupportedException for stores it can't read, which
    /// SyncSubscriptionData catches.
    /// </summary>
    bool IsSubscribedTo(Product subscription)
    {
        // If the product doesn't have a receipt, then it wasn't purchased and the user is therefore not subscribed.
        if (subscription.receipt == null)
            return false;

        // The intro_json parameter is optional and is only used for the App Store to get introductory information.
        var subscriptionManager = new SubscriptionManager(subscription, null);
        var isSubscribed = subscriptionManager.getSubscriptionInfo().isSubscribed();

        return isSubscribed == Result.True;
    }

    /// <summary>
    /// Compares the store's receipt with RuntimeData.isPremium. If the store reports a subscription
    /// but the user is not premium, the receipt is re-posted to the server. If the user is premium
    /// but no longer subscribed, the subscription is cancelled on the server. When both agree, it
    /// does nothing.
    /// </summary>
    private async void SyncSubscriptionData()
    {
        // Before any purchase, the first plan's ID for the platform is checked; desktop returns
        // here because it has no store product.
        if (string.IsNullOrEmpty(currentSubscriptionProductId))
        {
            switch (RuntimeData.RuntimePlatform)
            {
                case Platforms.Android:
                    currentSubscriptionProductId = RuntimeData.subscriptionPlans[0].android;
                    break;
                case Platforms.iOS:
                    currentSubscriptionProductId = RuntimeData.subscriptionPlans[0].ios;
                    break;
                default:
                    return;
            }
        }

        Product subscriptionProduct = m_StoreController.products.WithID(currentSubscriptionProductId);
        Debug.Log("Inapp SyncSubscriptionData: " + currentSubscriptionProductId);
        try
        {
            bool isSubscribed = IsSubscribedTo(subscriptionProduct);
            Debug.Log("isSubscribed: " + isSubscribed);
            if (isSubscribed)
            {
                if (!string.IsNullOrEmpty(subscriptionProduct.receipt))
                {
                    var receiptJson = (Dictionary<string, object>)MiniJson.JsonDecode(subscriptionProduct.receipt);

                    // Re-posting happens only for a non-premium user whose receipt has a Payload
                    // key; on iOS that value is the receipt sent to the server.
                    if (receiptJson.TryGetValue("Payload", out var payloadJsonObject) && !RuntimeData.isPremium)
                    {
                        switch (RuntimeData.RuntimePlatform)
                        {
                            case Platforms.Android:
                                AndroidReceiptInfo androidReceiptInformation =
                                    JsonUtility.FromJson<AndroidReceiptInfo>(JsonUtility
                                        .FromJson<AndroidReceiptPayload>(JsonUtility
                                            .FromJson<Receipt>(subscriptionProduct.receipt).Payload)
                                        .json);

                                var postAndroidObject = new PostAndroidSubscription.PostObject()
                                {
                                    Id = RuntimeData.subscriptionPlans.First(x => x.android == currentSubscriptionProductId)
                                        .id,
                                    subscriptionId = currentSubscriptionProductId,
                                    token = androidReceiptInformation.purchaseToken
                                };
                                RequestAndroidSubscriptionToServer(postAndroidObject).Forget();
                                return;
                            case Platforms.iOS:
                                var postIOSObject = new PostIosSubscription.PostObject()
                                {
                                    Id = RuntimeData.subscriptionPlans.First(x => x.ios == currentSubscriptionProductId)
                                        .id,
                                    receipt = payloadJsonObject as string
                                };
                                RequestIosSubscriptionToServer(postIOSObject, currentSubscriptionProductId).Forget();
                                return;
                            default:
                                return;
                        }
                    }
                }
            }
            else if (RuntimeData.isPremium)
            {
                await _CancelSubscription();
            }
        }
        catch (StoreSubscriptionInfoNotSupportedException)
        {
            // The Store key names the store that produced the receipt; it is only logged.
            var json = (Dictionary<string, object>)MiniJson.JsonDecode(subscriptionProduct.receipt);
            var store = json["Store"];
            Debug.Log("Couldn't retrieve subscription information because your current store is not supported.\n" +
                      $"Your store: \"{store}\"\n\n" +
                      "You must use the App Store, Google Play Store or Amazon Store to be able to retrieve subscription information.\n\n" +
                      "For more information, see README.md");
        }
    }
    /// <summary>
    /// Redeems a gift code on the server and refreshes user info only on success; the result is
    /// returned either way.
    /// </summary>
    public async UniTask<bool> SubscriptionByGiftCode(PostSubscriptionGiftCode.PostObject postObject)
    {
        Debug.Log($"SubscriptionByGiftCode");
        var result = await Api.Store.SubscriptionByGiftCode(postObject);
        if (result)
        {
            await Api.User.GetUserInfo();
        }

        return result;
    }

    /// <summary>
    /// Second IStoreListener overload, which also receives a message; it logs only the reason.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error, string message)
    {
        Debug.Log(string.Format("In-App Purchasing initialize failed: {0}", error));
    }
}
