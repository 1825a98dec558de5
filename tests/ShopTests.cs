using System.Collections.Generic;
using System.Linq;
using Model;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>A game shop cell as the screen lists it: its state line, then its name.</summary>
        static string Cell(string state, string type, int id) => $"  {state}\n  text _nameText \"{Game.Text($"product_{type}_{id}_name")}\"";

        const string Buy = "button GameShopCell.OnPurchaseClicked", Select = "button GameShopCell.OnSelectClicked";
        const string Selected = "image Mark ui/shop_selected", Purchased = "image Mark ui/shop_purchased";

        [Fact]
        public void TheGameShopSellsAndEquipsItemsForHC()
        {
            var game = Game.Player(Game.Quiet(), xp: 0, hc: 30);
            game.Run("tap TutorialController.CheckTutorial gameshop");
            game.Listen();
            var screen = game.Run("screen");
            Assert.Contains($"text _titleText \"{Game.Text("shop_title_avatar")}\"", screen);
            Assert.Contains(Cell(Selected, "avatar", 1), screen);
            // At xp 0, avatar 2 costs 15 and avatar 3 waits for level 2.
            Assert.Contains(Cell(Buy + " \"15\"", "avatar", 2), screen);
            Assert.Contains(Cell($"text _unlockText \"{string.Format(Game.Text("ui_req_level"), 2)}\"", "avatar", 3), screen);

            screen = game.Run("tap GameShopCell#2.OnPurchaseClicked\nwait 1\ntap GameShopCell#2.OnSelectClicked\nwait 0.5\nscreen");
            Assert.Contains(Cell(Select, "avatar", 1), screen);
            Assert.Contains(Cell(Selected, "avatar", 2), screen);
            Assert.Contains(" skin=suit\n", screen);
            Assert.Contains("text _goodCigaretteCount \"15\"", screen);

            screen = game.Run("tap GameShopPopupController.SelectTab 1\ntap GameShopCell#2.OnPurchaseClicked\nwait 1\ntap GameShopCell#2.OnSelectClicked\nwait 0.5\nscreen");
            Assert.Contains($"text _titleText \"{Game.Text("shop_title_bg")}\"", screen);
            Assert.Contains("background: background/bg02\n", screen);
            // 30 - 15 for the avatar - 10 for the background leaves 5 HC.
            Assert.Equal(5, (int)game.Account()["hc"]);
            // The new purchases follow the starting 1, 101, 201 in the order they were bought.
            Assert.Equal(new[] { 1, 101, 201, 2, 102 }, game.Account()["purchases"].ToObject<int[]>());

            // Paper 201 is owned from the start. Buying the next one with 5 HC opens the HC shop
            // instead.
            screen = game.Run("tap GameShopPopupController.SelectTab 2\nscreen\ntap GameShopCell#2.OnPurchaseClicked\nwait 0.5\nscreen");
            Assert.Contains(Cell(Purchased, "letter", 201), screen);
            Assert.Contains("[ShopPopupController]", screen);
            Assert.Contains($"text _titleText \"{Game.Text("shop_title_misc")}\"", game.Run("tap ShopPopupController.Close\nwait 0.5\ntap GameShopPopupController.SelectTab 3\nscreen"));
        }

        [Fact]
        public void TheIAPShopAnswersUnpaidAndRestoresAPaidPurchase()
        {
            var game = Game.Player(Game.Quiet(), xp: 0, hc: 30);
            game.Run("tap TutorialController.CheckTutorial shop");
            game.Listen();
            var screen = game.Run("screen");
            Assert.Contains("text _quantityLabel \"x10\"\n  text _priceLabel \"¥120\"\n  button", screen);
            Assert.Contains($"text _quantityLabel \"x120\"\n  text _priceLabel \"¥600\"\n  text _discountLabel \"{string.Format(Game.Text("ui_discount_text"), "+10%")}\"", screen);

            // The store has not been paid, so buying is declined and the shop closes.
            screen = game.Run("tap ShopCellController#1.OnButtonClicked\nwait 1\nscreen");
            Assert.Contains(Game.Text("shoperror_payment_paymentdeclined"), screen);
            Assert.DoesNotContain("[ShopPopupController]", screen);

            // Paying outside the game leaves a purchase waiting. The shop then offers only Restore
            // until it is settled.
            game.Call("UnityEngine.Purchasing.TestStore", "Pay", "net.welnetia.sekkyouojisan.gem01");
            screen = game.Run("tap StandardPopupController.Ok\nwait 0.5\ntap TutorialController.CheckTutorial shop\nwait 0.5\nscreen");
            Assert.Contains("button ShopPopupController.OnRestoreClicked", screen);
            Assert.DoesNotContain("ShopCellController", screen);
            screen = game.Run("tap ShopPopupController.OnRestoreClicked\nwait 1\nscreen");
            // Restoring the paid 10 HC gives 30 + 10 = 40.
            Assert.Contains("text _goodCigaretteCount \"40\"", screen);
            Assert.Equal(40, (int)game.Account()["hc"]);
            Assert.Contains("ShopCellController", game.Run("tap TutorialController.CheckTutorial shop\nwait 0.5\nscreen"));
        }

        [Fact]
        public void RemovingAdsAnswersUnpaidAndRestoreFollowsTheStore()
        {
            var game = Game.Player(Game.Quiet(), xp: 0);
            game.Run("tap TutorialController.CheckTutorial settings");
            game.Listen();
            var screen = game.Run("tap SettingPopupController.OnAdsRemovalClicked\nwait 0.5\nscreen");
            Assert.Contains(Game.Text("ui_adsremoval_desc"), screen);
            Assert.Contains("button StandardPopupController.Ok \"¥360\"", screen);
            Assert.Contains(Game.Text("shoperror_payment_paymentdeclined"), game.Run("tap StandardPopupController.Ok\nwait 1\nscreen"));

            // A restore with nothing paid still reports success and leaves the banner.
            screen = game.Run("tap StandardPopupController.Ok\nwait 0.5\ntap SettingPopupController.onRestorePurchaseClicked\nwait 0.5\nscreen");
            Assert.Contains(Game.Text("ui_restore_success"), screen);
            Assert.Contains("banner: shown", screen);

            game.Call("UnityEngine.Purchasing.TestStore", "Pay", "net.welnetia.sekkyouojisan.ads_removal");
            screen = game.Run("tap StandardPopupController.Ok\nwait 0.5\ntap SettingPopupController.onRestorePurchaseClicked\nwait 0.5\nscreen");
            Assert.Contains(Game.Text("ui_restore_success"), screen);
            Assert.Contains("banner: hidden", screen);
            Assert.DoesNotContain("SettingPopupController.OnAdsRemovalClicked", screen);
        }

        /// <summary>Rules of the store and its purchases, on the models in this process.</summary>
        [Collection("Models")]
        public class Rules
        {
            const string Gems = "net.welnetia.sekkyouojisan.gem02", AdsRemoval = "net.welnetia.sekkyouojisan.ads_removal";

            /// <summary>A store listener of the test's own, for a product to fail.</summary>
            class Listener : IStoreListener
            {
                public IStoreController Store;
                public void OnInitialized(IStoreController controller, IExtensionProvider extensions) => Store = controller;
                public void OnInitializeFailed(InitializationFailureReason error) { }
                public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) => PurchaseProcessingResult.Pending;
                public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) { }
            }

            [Fact]
            public void StoreFailuresMapToShopErrorsAndTheirMessages()
            {
                Models.Fresh();
                var shop = new ShopModel();
                var listener = new Listener();
                UnityPurchasing.Initialize(listener, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).AddProduct(Gems, ProductType.Consumable));
                Models.Frames();
                var errors = new List<ShopModel.ShopError>();
                // Buying the unpaid product gives PaymentDeclined first.
                shop.BuyProductID(Gems, null, (error, message) => errors.Add(error));
                Models.Frames();
                var product = listener.Store.products.WithID(Gems);
                foreach (var reason in new[] { PurchaseFailureReason.ExistingPurchasePending, PurchaseFailureReason.DuplicateTransaction,
                    PurchaseFailureReason.UserCancelled, PurchaseFailureReason.SignatureInvalid, PurchaseFailureReason.PurchasingUnavailable })
                    shop.OnPurchaseFailed(product, reason);
                // A pending purchase and a duplicate transaction both map to DuplicateTransaction.
                // An unavailable store maps to Unknown.
                Assert.Equal(new[] { ShopModel.ShopError.PaymentDeclined, ShopModel.ShopError.DuplicateTransaction, ShopModel.ShopError.DuplicateTransaction,
                    ShopModel.ShopError.UserCanceled, ShopModel.ShopError.InvalidReceipt, ShopModel.ShopError.Unknown }, errors);

                // The last three errors have an empty key.
                Assert.Equal(new[] { "shoperror_payment_paymentdeclined", "shoperror_payment_duplicate", "shoperror_payment_unknown", "", "", "" },
                    new[] { ShopModel.ShopError.PaymentDeclined, ShopModel.ShopError.DuplicateTransaction, ShopModel.ShopError.Unknown,
                        ShopModel.ShopError.UserCanceled, ShopModel.ShopError.NoPending, ShopModel.ShopError.NotAvailable }.Select(ShopModel.ErrorToKey));
            }

            [Fact]
            public void PaidPurchasesSettleByProductType()
            {
                Models.Fresh();
                GameServer.Server.Folder = Game.NewFolder();
                var errors = new List<ShopModel.ShopError>();
                var shop = new ShopModel();
                Models.Frames();
                // With nothing paid, finalizing reports NoPending.
                shop.FinalizePendingPurchases(null, (error, message) => errors.Add(error));
                TestStore.Pay(AdsRemoval);
                TestStore.Pay(Gems);
                // A new ShopModel replays what the store holds. Ads removal counts as purchased at
                // once, and the gems stay pending until the server confirms them.
                shop = new ShopModel();
                Models.Frames();
                Assert.True(shop.IsPurchased(AdsRemoval));
                Assert.True(shop.HasPendingPurchases());
                Models.Frames(2);
                Assert.False(shop.HasPendingPurchases());
                var state = Game.State(GameServer.Server.Folder);
                // The starting 30 HC plus 55 from the gems.
                Assert.Equal(30 + 55, (int)((JObject)state["players"]).Properties().Single().Value["hc"]);
                // The confirmed receipt, still held, is not sent again.
                shop.FinalizePendingPurchases(null, (error, message) => errors.Add(error));
                Models.Frames();

                shop.BuyProductID(AdsRemoval, null, (error, message) => errors.Add(error));
                Models.Frames();
                // Buying ads removal again starts a new unpaid payment, so it is declined.
                Assert.Equal(new[] { ShopModel.ShopError.NoPending, ShopModel.ShopError.NoPending, ShopModel.ShopError.PaymentDeclined }, errors);

                // Replayed at start before any call and refused by the server, it stays pending.
                Game.Configure(GameServer.Server.Folder, new { iapItemList = new JObject() });
                TestStore.Pay(Gems);
                var thrown = new List<System.Exception>();
                // ExceptionThrown is static, so the handler is removed before asserting and later
                // tests do not feed this list.
                UnityEngine.Engine.ExceptionThrown += thrown.Add;
                shop = new ShopModel();
                Models.Frames(2);
                UnityEngine.Engine.ExceptionThrown -= thrown.Add;
                Assert.Empty(thrown);
                Assert.True(shop.HasPendingPurchases());
                Game.Configure(GameServer.Server.Folder, new { });
                // Null callbacks are accepted, and the restored config lets the receipt through.
                shop.FinalizePendingPurchases(null, null);
                Models.Frames();
                Assert.False(shop.HasPendingPurchases());
            }

            [Fact]
            public void CurrencyLevelsAndPurchasesDecideWhatThePlayerMayDo()
            {
                var user = Models.Fresh();
                user.UpdateRemoteData(new RemoteUserData { Hc = 5, XP = 15, Purchases = new[] { 301 } });
                // Remote 5 plus local 2 gives 7 HC to spend: costs 0 and 7 pass, 8 does not.
                user.AddLocalHC(2);
                Assert.Equal(new[] { true, true, false }, new[] { 0, 7, 8 }.Select(cost => new PopupModel { Cost = cost }.HasEnoughCurrency()));
                // At xp 15, product 4 is unlocked and 5 is not.
                Assert.Equal(new[] { true, false }, new[] { 4, 5 }.Select(user.IsProductUnlocked));
                // One page plus one for each of 301 and 302 owned: 1 + 1 = 2.
                Assert.Equal(2, user.MaxLecturePage());
                user.UpdateRemoteData(new RemoteUserData { Purchases = new[] { 302, 301 } });
                Assert.Equal(3, user.MaxLecturePage());
                // Empty remote data replaces the purchases, so the pages fall back to 1.
                user.UpdateRemoteData(new RemoteUserData());
                Assert.Equal(1, user.MaxLecturePage());
            }
        }
    }
}
