/*
 * Wraps Unity IAP. The constructor registers five consumable products and one non-consumable and
 * starts asynchronous initialization; OnInitialized stores the controller and extension provider
 * in static fields and raises IAPInitialized. Purchase, restore and finalize calls each store one
 * success and one error callback, replacing any earlier pair, and later store callbacks report
 * through the pair stored last. A consumable stays pending in the store until ApplyReceiptRequest
 * gets the server to accept its receipt; it is then confirmed and its transaction ID recorded so
 * the pending checks skip it. Non-consumables succeed straight from ProcessPurchase.
 */
using System;
using System.Collections.Generic;
using Network;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Model {
	/**
	 * 課金
	 * */
	public class ShopModel : IStoreListener {

		private static IStoreController m_StoreController;          // Unity IAP の拡張機能へのアクセスを提供するコントローラー
		private static IExtensionProvider m_StoreExtensionProvider; // Store 固有の拡張機能へのアクセスを提供するプロバイダー

		/// <summary>
		/// One callback pair is shared by every operation, so starting a new operation before an
		/// earlier one reports sends the earlier result to the new callbacks.
		/// </summary>
		private System.Action _onSuccess;
		private System.Action<ShopError, string> _onError;

		public enum ShopError {
			NotAvailable = 0,           //商品が存在しないか、購入出来ない
			NotInitialized,             //初期化されていない
			NoReceipt,                  //レシートがない
			NoPending,                  //保留中の決済がない
			InvalidReceipt,             //不正なレシート
			ServerError,                //通信エラー
			DuplicateTransaction,       //重複アイテム
			PaymentDeclined,        	//カード不正
			UserCanceled,        		//ユーザー取消
			RestoreFailed,				//リストア失敗（リストア機能があるプラットフォームのみ
			Unknown
		};

		/// <summary>
		/// ErrorToKey gives an empty key for UserCanceled and NoPending and also for the unlisted
		/// NotAvailable and RestoreFailed, so callers that show text must handle that case.
		/// </summary>
		private static Dictionary<ShopError, string> keyTable = new Dictionary<ShopError, string>
		{
			{ShopError.NotInitialized, "shoperror_payment_not_initialized"},
			{ShopError.NoReceipt, "shoperror_payment_noreceipt"},
			{ShopError.InvalidReceipt, "shoperror_payment_invalidreceipt"},
			{ShopError.ServerError, "shoperror_payment_servererror"},
			{ShopError.DuplicateTransaction, "shoperror_payment_duplicate"},
			{ShopError.PaymentDeclined, "shoperror_payment_paymentdeclined"},
			{ShopError.UserCanceled, string.Empty},
			{ShopError.NoPending, string.Empty},
			{ShopError.Unknown, "shoperror_payment_unknown"},
		};

		/// <summary>
		/// Order matters: the pending checks walk these in sequence, and finalizing handles the
		/// first pending one found.
		/// </summary>
		private string[] consumableIDs = new string[] {
			"net.welnetia.sekkyouojisan.gem01",
			"net.welnetia.sekkyouojisan.gem02",
			"net.welnetia.sekkyouojisan.gem03",
			"net.welnetia.sekkyouojisan.gem04",
			"net.welnetia.sekkyouojisan.gem05"
		};

		/// <summary>
		/// Transaction IDs whose receipts the server accepted, held in memory for this instance
		/// only; the pending checks skip any product whose transactionID is listed.
		/// </summary>
		private HashSet<string> completedTransactions = new HashSet<string>();

		public class IAPInitializedEvent : UnityEngine.Events.UnityEvent {
		}
		public IAPInitializedEvent IAPInitialized = new IAPInitializedEvent();

		/// <summary>
		/// Methods that read m_StoreController need OnInitialized to have run first; IsInitialized
		/// reports whether it has.
		/// </summary>
		public ShopModel () {
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			foreach (string id in consumableIDs) {
				builder.AddProduct(id, ProductType.Consumable);
			}
			builder.AddProduct("net.welnetia.sekkyouojisan.ads_removal", ProductType.NonConsumable);
			UnityPurchasing.Initialize(this, builder);
		}

		public static string ErrorToKey(ShopError error) {
			if (keyTable.ContainsKey(error)) {
				return keyTable[error];
			}
			return string.Empty;
		}

		// 初期化済みかどうか
		public bool IsInitialized() {
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		// 保留中の決済があるか
		public bool HasPendingPurchases() {
			// A product counts as pending when it exists, holds a receipt and its transactionID
			// has not been recorded in completedTransactions.
			foreach (string id in consumableIDs) {
				var product = m_StoreController.products.WithID(id);
				if (product == null) {
					continue;
				}

				if (product.hasReceipt == false) {
					continue;
				}

				if (completedTransactions.Contains(product.transactionID)) {
					continue;
				}

				return true;
			}
			return false;
		}

		// 保留中の決済を承認する
		public void FinalizePendingPurchases(System.Action onSuccess, System.Action<ShopError, string> onError) {
			// Callbacks are stored first because finalizePurchase reports the server result
			// through them later.
			this._onSuccess = onSuccess;
			this._onError = onError;

			// Only the first consumable that has a receipt not yet confirmed this session is sent to
			// the server, then the method returns. Call it again for each further pending purchase.
			foreach (string id in consumableIDs) {
				var product = m_StoreController.products.WithID(id);
				if (product.hasReceipt == false) {
					continue;
				}

				if (completedTransactions.Contains(product.transactionID)) {
					continue;
				}

				finalizePurchase(product);
				return;
			}
			// Reached when every consumable lacks a receipt or is already recorded; ErrorToKey
			// maps NoPending to an empty key.
			this._onError(ShopError.NoPending, "No pending IAP");
		}

		//課金済みかどうか
		public bool IsPurchased(string id) {
			// Reads hasReceipt straight from the store product, so it works for the non-consumable
			// as well as consumables.
			return m_StoreController.products.WithID(id).hasReceipt;
		}

		//ローカル通貨で表示した価格を取得
		public string GetLocalizedPrice(string productId) {
			var product = m_StoreController.products.WithID(productId);
			// An unknown ID yields an empty string instead of a price.
			if (product == null) {
				return string.Empty;
			}
			return product.metadata.localizedPriceString;
		}

		//課金（productId は このクラスでは Universal ID と呼ぶ
		public void BuyProductID(string productId, System.Action onSuccess, System.Action<ShopError, string> onError) {
			_onSuccess = onSuccess;
			_onError = onError;

			// Failures found here call onError at once; a purchase that starts reports later
			// through ProcessPurchase or OnPurchaseFailed.
			if (IsInitialized()) {
				var product = m_StoreController.products.WithID (productId);
				if (product != null && product.availableToPurchase) {
					Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
					m_StoreController.InitiatePurchase (product);
				} else {
					_onError(ShopError.NotAvailable, "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			} else {
				_onError(ShopError.NotInitialized, "BuyProductID FAIL. Not initialized.");
			}
		}

		//リストア
		public void RestorePurchases(System.Action onSuccess, System.Action<ShopError, string> onError) {
			_onSuccess = onSuccess;
			_onError = onError;

			if (!IsInitialized()) {
				_onError(ShopError.NotInitialized, "BuyProductID FAIL. Not initialized.");
				return;
			}

			// Only iOS and macOS players run a store restore; every other platform calls onSuccess
			// immediately.
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer) {
				Debug.Log("RestorePurchases started ...");
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				// A true result calls no callback here; restored purchases arrive through
				// ProcessPurchase, which reports success for non-consumables.
				apple.RestoreTransactions((result) => {
					if (result) {
						Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
					} else {
						if (_onError != null) {
							_onError(ShopError.RestoreFailed, "Restore Failed");
						}
					}
				});
			} else {
				_onSuccess();
			}
		}

		#region IAP Functions
		//  IStoreListener からのコールバック
		//初期化に成功
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			Debug.Log("OnInitialized: PASS");
			// These are static fields, so every ShopModel instance shares them.
			m_StoreController = controller;
			m_StoreExtensionProvider = extensions;
			IAPInitialized.Invoke();
		}

		//初期化失敗
		public void OnInitializeFailed(InitializationFailureReason error) {
			// A failure is only logged; IsInitialized stays false and IAPInitialized is not
			// raised.
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}

		//Validate Receipt Only
		//Product： Defined in the IAP Catalog and fetched from the Store. Contains metadata, a store id, 
		//          and last the known receipt.
		//Product definition： Static definition of a storefront product, 
		//                     containing all store ids and the logical id defined in the IAP Catalog.
		//id： logical id defined in the IAP Catalog, also known as productID.
		//storeSpecificId： id byused by the store

		//購入処理完了
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
			Debug.Log("ProcessPurchase");

			// Returning Pending leaves the transaction open in the store.
			if (args.purchasedProduct.hasReceipt == false) {
				_onError(ShopError.NoReceipt, string.Format("No receipt", new object[0]));
				return PurchaseProcessingResult.Pending;
			}

			// 購入可能か
			if (args.purchasedProduct.availableToPurchase == false) {
				_onError(ShopError.NotAvailable, string.Format("Not available for purchase", new object[0]));
				return PurchaseProcessingResult.Pending;
			}

			string outProductId = args.purchasedProduct.definition.id;

			//購入タイプごとの処理
			var productType = args.purchasedProduct.definition.type;
			switch(productType) {
				case ProductType.Consumable: //消費

					// The server check runs asynchronously, so the store is told Pending now and
					// finalizePurchase confirms the purchase later; if the server fails, it stays
					// pending and FinalizePendingPurchases can retry it.
					finalizePurchase(args.purchasedProduct);

					return PurchaseProcessingResult.Pending;
				case ProductType.NonConsumable: //非消費
				case ProductType.Subscription:
					// Success is reported once and then cleared, so further ProcessPurchase calls,
					// such as several restored items, do not report it again.
					if (this._onSuccess != null) {
						this._onSuccess ();
						this._onSuccess = null;
					}
					break;
			}
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
			ShopError unityIAPError;
			// Store failure reasons are mapped to ShopError: for example, ExistingPurchasePending
			// and DuplicateTransaction both become DuplicateTransaction, and unlisted reasons
			// become Unknown.
			switch (failureReason) {
				case PurchaseFailureReason.ExistingPurchasePending:
				case PurchaseFailureReason.DuplicateTransaction:
					unityIAPError = ShopError.DuplicateTransaction;
					break;
				case PurchaseFailureReason.UserCancelled:
					unityIAPError = ShopError.UserCanceled;
					break;
				case PurchaseFailureReason.SignatureInvalid:
					unityIAPError = ShopError.InvalidReceipt;
					break;
				case PurchaseFailureReason.PaymentDeclined:
					unityIAPError = ShopError.PaymentDeclined;
					break;
				default:
					unityIAPError = ShopError.Unknown;
					break;
			}

			_onError(unityIAPError, string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		}

		//サーバーで購入を確定し、UnityIAP で消費する
		private void finalizePurchase(Product product) {
			// On server success the purchase is confirmed, success is reported and the transaction
			// ID is recorded. A rejected receipt reports InvalidReceipt and a request error
			// reports ServerError with its code; both leave the purchase pending.
			ApplyReceipt(product.receipt, (res) => {
				if (res.Success) {
					m_StoreController.ConfirmPendingPurchase(product);
					if (_onSuccess != null) {
						_onSuccess();
					}
					completedTransactions.Add(product.transactionID);
				} else if (_onError != null) {
					_onError(ShopError.InvalidReceipt, string.Format("InvalidReceipt: FAIL", new object[0]));
				}
			}, (code) => {
				if (_onError != null) {
					_onError(ShopError.ServerError, string.Format("FailSyncReceipt: Error Code={0}", code));
				}
			});
		}

		//レシートのサーバー同期
		public void ApplyReceipt(string receipt, Action<ApplyReceiptResponseData> successAction, Action<long> errorAction) {

			// A new request object is created for each receipt.
			ApplyReceiptRequest request = new ApplyReceiptRequest();
			request.Send(receipt, successAction, errorAction);
		}
		#endregion IAP Functions
	}
}
