using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The subscription of HomeScene: IAPManager with the card page of the desktop payment (GMOPaymentController
        /// on a child: its web view, shown once its page has loaded, the close button and the loading cover); the gate of the
        /// training list (MapTrainningScreen), which home's training button opens, with its course rows; and the option
        /// screen's gift-code panel, which its gift-code button opens.</summary>
        static void HomeSubscription(GameObject canvas)
        {
            Payment(canvas);

            // Home's training button opens the list (ScreenManager only switches the header to it).
            var screens = canvas.GetComponentInChildren<ScreenManager>(true);
            var training = canvas.transform.Find("trainingScreen").gameObject;
            var list = Scroll<UIScrollBase>("scroll", training, CourseRowPrefab());
            Set(training.GetComponent<MapTrainningScreen>(), "scroll", list);
            var home = canvas.transform.Find("homeScreen").gameObject;
            var open = Label(Node("btnTraining", home, typeof(Button)), "トレーニング").GetComponent<Button>();
            Set(home.GetComponent<HomeScreen>(), "btnTraining", open);
            EngineHost.AddPersistentListener(open.onClick, training, nameof(GameObject.SetActive), true);
            EngineHost.AddPersistentListener(open.onClick, screens, nameof(ScreenManager.OpenMapTrainningScreen), true);

            GiftCodePanel(canvas.transform.Find("optionScreen"));
        }

        /// <summary>IAPManager with the card page of the desktop payment (HomeScene's and LiveStreamScene's).</summary>
        static void Payment(GameObject canvas)
        {
            var iap = Node("IAPManager", canvas, typeof(IAPManager));
            var loadingPanel = Node("loadingPanel", iap);
            loadingPanel.SetActive(false);
            Set(iap.GetComponent<IAPManager>(), "loadingPanel", loadingPanel);
            var payment = Node("GMOPayment", iap, typeof(GMOPaymentController)).GetComponent<GMOPaymentController>();
            Set(payment, "paymentCanvasWebViewPrefab", Node("paymentWebView", payment.gameObject, typeof(Vuplex.WebView.CanvasWebViewPrefab)).GetComponent<Vuplex.WebView.CanvasWebViewPrefab>());
            var view = Node("paymentCanvasWebView", payment.gameObject, typeof(RawImage)).GetComponent<RawImage>();
            view.enabled = false;
            Set(payment, "paymentCanvasWebView", view);
            var close = Label(Node("btnClosePaymentWebView", payment.gameObject, typeof(Button)), "閉じる");
            close.SetActive(false);
            Set(payment, "btnClosePaymentWebView", close);
            var loading = Node("paymentLoading", payment.gameObject);
            loading.SetActive(false);
            Set(payment, "paymentLoading", loading);
        }

        /// <summary>The gift-code panel holds the code field and its confirm button, closed until the gift-code button opens
        /// it (the option screens of HomeScene and LiveStreamScene).</summary>
        static void GiftCodePanel(Transform option)
        {
            var panel = Node("giftcodePanel", option.gameObject);
            option.Find("giftCodeInputField").SetParent(panel.transform, false);
            Set(option.GetComponent<OptionCanvas>(), "btnConfirmGiftCode", Label(Node("btnConfirmGiftCode", panel, typeof(Button)), "OK").GetComponent<Button>());
            panel.SetActive(false);
            Set(option.GetComponent<OptionCanvas>(), "giftcodePanel", panel);
            EngineHost.AddPersistentListener(option.Find("btnGiftCode").GetComponent<Button>().onClick, panel, nameof(GameObject.SetActive), true);
        }
    }
}
