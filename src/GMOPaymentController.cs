/*
 * Runs a card payment in an embedded web view and passes subscription calls through to the store
 * API. StartPayment rewires the close button, replaces any earlier cancellation source and calls
 * OpenPaymentUrl. That method shows a loading panel, loads the page and reveals the view once
 * loading finishes. It then waits until the page address contains the completion path and closes
 * the view. ClosePayment hides the view and cancels the shared token, which also ends a wait that
 * is still running.
 */
using System;
using System.Threading;
using UniRx.Async;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

public class GMOPaymentController : MonoBehaviour, IPayment
{
    [SerializeField] private CanvasWebViewPrefab paymentCanvasWebViewPrefab;
    [SerializeField] private GameObject btnClosePaymentWebView;
    [SerializeField] private RawImage paymentCanvasWebView;
    [SerializeField] private GameObject paymentLoading;
    private CancellationTokenSource cts;


    public bool IsPaymentSuccess => paymentCanvasWebViewPrefab.WebView.Url.Contains("/member/complete/");

    public async UniTask<PaymentInfo> Payment(object data)
    {
        // Any other request type gives null.
        if (data is PostSubscriptionRegisterRequest.PostObject)
        {
            var result = await Networking.Api.Store.RegisterSubscription(
                (PostSubscriptionRegisterRequest.PostObject)data);
            return result;
        }

        return null;
    }

    public async UniTask StartPayment(string paymentUrl)
    {
       
        var closePaymentButton = btnClosePaymentWebView.GetComponent<Button>();
        closePaymentButton.onClick.RemoveAllListeners();
        closePaymentButton.onClick.AddListener(ClosePayment);

        // Cancelling the earlier source ends a wait still running from a previous payment, so only
        // the newest one watches the page.
        if (cts != null) cts.Cancel();
        cts = new CancellationTokenSource();
        await OpenPaymentUrl(paymentUrl, cts.Token);
    }

    public async UniTask<object> UpdateTransaction()
    {
        var result = await Networking.Api.Store.CheckSubscriptionStaus();
        return result; // bool
    }

    protected virtual async UniTask OpenPaymentUrl(string url, CancellationToken cancellationToken)
    {
        
        paymentLoading.SetActive(true);
        await paymentCanvasWebViewPrefab.WaitUntilInitialized();
        paymentCanvasWebViewPrefab.WebView.MessageEmitted +=
            (object sender, EventArgs<string> eventArgs) => OnPaymentMessage(eventArgs.Value);
        paymentCanvasWebViewPrefab.WebView.LoadUrl(url);

        await paymentCanvasWebViewPrefab.WebView.WaitForNextPageLoadToFinish();
        btnClosePaymentWebView.SetActive(true);
        paymentCanvasWebView.enabled = true;
        paymentLoading.SetActive(false);
        
        // Polls IsPaymentSuccess every frame; cancelling the token, as ClosePayment does, ends the
        // wait with a cancellation exception instead of a normal return.
        await UniTask.WaitUntil(() => IsPaymentSuccess, cancellationToken: cancellationToken);
        ClosePayment();
    }

    private void OnPaymentMessage(string message)
    {
        Debug.Log("OnPaymentMessage: " + message);
    }

    public void ClosePayment()
    {
        btnClosePaymentWebView.SetActive(false);
        paymentCanvasWebView.enabled = false;
        cts.Cancel();
    }
}
