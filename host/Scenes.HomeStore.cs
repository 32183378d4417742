/*
 * Builds the store and garage screens of the home canvas from plain nodes and sets their
 * components' fields by name through Set. Each screen gets a main view with one tab button per
 * category and, for each category, a hidden sibling panel whose list rows come from
 * StoreRowPrefab. Persistent listeners on each tab show its panel and hide the main view. In the
 * garage the back buttons undo that, while the store's back button is only handed to
 * ControllCateItemStore. The store also gets a payment web view, close button and loading cover,
 * all hidden at first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The store (StoreScreen): its main view with a button for each category, which opens that category's
        /// panel (ControllCateItemStore, whose back button returns to the main view) with its list, buy button and
        /// labels.</summary>
        static void HomeStore(GameObject canvas)
        {
            var screen = canvas.transform.Find("storeScreen").gameObject;
            var store = screen.GetComponent<StoreScreen>();
            // Panels are children of the screen, not of the main view, so hiding the main view
            // leaves an open panel visible.
            var main = Node("mainStore", screen);
            Set(store, "m_mainStore", main);
            Set(store, "m_pointTextInMain", Node("point", main, typeof(Text)).GetComponent<Text>());
            // Each tuple gives the tab field (also its label), the panel name, the store's scroll
            // field, the row type, and the store's buy, price and point fields for that category.
            foreach (var (tab, panelName, scroll, row, buy, price, point) in new[]
            {
                ("m_framButton", "bicyclePanel", "m_frameBicycleScroll", typeof(BicycleItemStore), "m_buyBicycleButton", "m_priceTextBuyBicycle", "m_pointTextInBicycle"),
                ("m_shirtButton", "avatarPanel", "m_avatarStoreScroll", typeof(ShirtItemStore), "m_buyAvatarButton", "m_priceTextBuyAvatar", "m_pointTextInShirt"),
                ("m_helmetButton", "helmetPanel", "m_helmetStoreScroll", typeof(HelmetItemStore), "m_buyHelmetButton", "m_priceTextBuyHelmet", "m_pointTextInHelmet"),
                ("m_itemButton", "itemPanel", "m_specialItemStoreScroll", typeof(SpecialItemStore), "m_buyItemButton", "m_priceTextBuySpecialItem", "m_pointTextInSpecialItem"),
                ("m_pointStoreButton", "pointPanel", "m_pointItemStoreScroll", typeof(PointStoreItem), "m_buyPointButton", "m_priceTextBuyPointItem", "m_pointTextInPointStore"),
            })
            {
                var button = Label(Node(tab, main, typeof(Button)), tab);
                // The badge node is made hidden and is not assigned to any field here.
                Node("NewBadge", button).SetActive(false);
                Set(store, tab, button.GetComponent<Button>());

                // Every panel repeats the same child names (btnBack, list, btnBuy, price, point);
                // the store tells them apart only by the field each is set into.
                var panel = Node(panelName, screen, typeof(ControllCateItemStore));
                var category = panel.GetComponent<ControllCateItemStore>();
                // The category panel gets the store back, which its back button needs to return to
                // the main view.
                Set(category, "_storeScreen", store);
                Set(category, "btnBack", Label(Node("btnBack", panel, typeof(Button)), "戻る").GetComponent<Button>());
                var list = Scroll<UIScrollBase>("list", panel, StoreRowPrefab(row));
                Set(store, scroll, list);
                Set(store, buy, Label(Node("btnBuy", panel, typeof(Button)), "購入").GetComponent<Button>());
                Set(store, price, Node("price", panel, typeof(Text)).GetComponent<Text>());
                Set(store, point, Node("point", panel, typeof(Text)).GetComponent<Text>());
                panel.SetActive(false);
                // The category button shows its panel in place of the main view.
                EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, panel, nameof(GameObject.SetActive), true);
                // Both listeners sit on one onClick, so a single press swaps the views; no
                // listener here shows the main view again.
                EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, main, nameof(GameObject.SetActive), false);
            }

            // The payment page of a point pack: the web view, shown once its page has loaded, and its close button.
            Set(store, "paymentCanvasWebViewPrefab", Node("paymentWebView", screen, typeof(Vuplex.WebView.CanvasWebViewPrefab)).GetComponent<Vuplex.WebView.CanvasWebViewPrefab>());
            var view = Node("paymentCanvasWebView", screen, typeof(RawImage)).GetComponent<RawImage>();
            // Kept disabled until the payment page has loaded.
            view.enabled = false;
            Set(store, "paymentCanvasWebView", view);
            var close = Label(Node("btnClosePaymentWebView", screen, typeof(Button)), "閉じる");
            EngineHost.AddPersistentListener(close.GetComponent<Button>().onClick, store, nameof(StoreScreen.ClosePayment));
            // The close button runs StoreScreen.ClosePayment and stays hidden until payment shows
            // it.
            close.SetActive(false);
            Set(store, "btnClosePaymentWebView", close);
            var loading = Node("paymentLoading", screen);
            loading.SetActive(false);
            Set(store, "paymentLoading", loading);
        }

        /// <summary>The garage (GarageScreen): a button for each kind of owned gear, which opens that kind's panel with
        /// its list and back button; the bicycle's description, the frame colour bar (ColorFade), and the close button,
        /// which saves the changes and goes home.</summary>
        static void HomeGarage(GameObject canvas)
        {
            var screen = canvas.transform.Find("garageScreen").gameObject;
            var garage = screen.GetComponent<GarageScreen>();
            var main = Node("mainGarage", screen);
            // The same first four categories and row types as the store, without the point pack.
            foreach (var (tab, panelName, scroll, row) in new[]
            {
                ("m_framButton", "bicyclePanel", "m_frameBicycleScroll", typeof(BicycleItemStore)),
                ("m_shirtButton", "avatarPanel", "m_avatarStoreScroll", typeof(ShirtItemStore)),
                ("m_helmetButton", "helmetPanel", "m_helmetStoreScroll", typeof(HelmetItemStore)),
                ("m_itemButton", "itemPanel", "m_specialItemStoreScroll", typeof(SpecialItemStore)),
            })
            {
                var button = Label(Node(tab, main, typeof(Button)), tab);
                Node("NewBadge", button).SetActive(false);
                Set(garage, tab, button.GetComponent<Button>());
                var panel = Node(panelName, screen);
                var back = Label(Node("btnBack", panel, typeof(Button)), "戻る");
                // Back buttons are stored under the tab name plus "Back", e.g. "m_framButton"
                // gives "m_framButtonBack".
                Set(garage, tab + "Back", back.GetComponent<Button>());
                var list = Scroll<UIScrollBase>("list", panel, StoreRowPrefab(row));
                Set(garage, scroll, list);
                panel.SetActive(false);
                EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, panel, nameof(GameObject.SetActive), true);
                EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, main, nameof(GameObject.SetActive), false);
                // Back reverses the tab's two listeners: it hides the panel and shows the main
                // view again.
                EngineHost.AddPersistentListener(back.GetComponent<Button>().onClick, panel, nameof(GameObject.SetActive), false);
                EngineHost.AddPersistentListener(back.GetComponent<Button>().onClick, main, nameof(GameObject.SetActive), true);
            }
            Set(garage, "descriptionText", Node("description", screen, typeof(Text)).GetComponent<Text>());
            // Found by path, so this needs the "bicyclePanel" node made in the loop above; the bar
            // shows only while that panel is open.
            var colour = Node("colorBar", canvas.transform.Find("garageScreen/bicyclePanel").gameObject, typeof(ColorFade));
            Set(colour.GetComponent<ColorFade>(), "slider", Node("slider", colour, typeof(Slider)).GetComponent<Slider>());
            // ColorFade and GarageScreen hold each other: the garage through CF, the bar through
            // garageScreen.
            Set(colour.GetComponent<ColorFade>(), "garageScreen", garage);
            Set(garage, "CF", colour.GetComponent<ColorFade>());
            var close = Label(Node("btnClose", screen, typeof(Button)), "閉じる");
            Set(garage, "btnClose", close.GetComponent<Button>());
            // Closing goes home as the bottom bar's home button does.
            var home = canvas.transform.Find("bottomHome/bottom/btnHome").GetComponent<Button>();
            // Closing presses the bottom bar's home button, so it runs whatever listeners that
            // button has; the path must already exist on the canvas.
            EngineHost.AddPersistentListener(close.GetComponent<Button>().onClick, home, nameof(Button.Press));
        }

        /// <summary>A store row: the selection frame first (UIStoreItemBase lights its first child), the thumbnail, the
        /// new badge, the row's button and the texts its type fills.</summary>
        static UIScrollItemBase StoreRowPrefab(Type row)
        {
            EngineHost.RegisterPrefab("UI/" + row.Name, () =>
            {
                // Built without a parent, as a standalone prefab root.
                var item = Node(row.Name, null, row);
                var component = item.GetComponent(row);
                // Made before every other child so it is the first child; no field holds it.
                Node("selected", item, typeof(Image));
                Set(component, "m_thumb", Node("thumb", item, typeof(Image)).GetComponent<Image>());
                var badge = Node("NewBadge", item);
                badge.SetActive(false);
                Set(component, "m_newBadge", badge);
                Set(component, "btnClick", Node("btnClick", item, typeof(Button)).GetComponent<Button>());
                // Only texts whose private instance field the row type declares are built, so rows
                // without a price simply lack that child.
                foreach (var text in new[] { "m_txtName", "m_txtAmount", "m_txtPrice" })
                    if (row.GetField(text, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
                        Set(component, text, Node(text.Substring(5), item, typeof(Text)).GetComponent<Text>());
                return item;
            });
            // Loads the path the builder was just registered under and returns its row component
            // for Scroll.
            return Resources.Load<GameObject>("UI/" + row.Name).GetComponent<UIScrollItemBase>();
        }
    }
}
