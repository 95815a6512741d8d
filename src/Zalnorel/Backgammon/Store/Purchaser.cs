/*
 * Handles real-money purchases through Unity IAP as a static singleton. Initialize registers each
 * real-money catalog product as a consumable and starts Unity IAP, which calls OnInitialized with
 * the store controller. Incoming purchases are checked and kept pending while their Google Play
 * receipt is validated with PlayFab; success or failure raises the static events and confirms the
 * pending purchase. The trailing classes unpack the receipt's nested JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using Zalnorel.Backgammon;

namespace Zalnorel.Backgammon.Store
{
	public class Purchaser : IStoreListener
	{
		private static Purchaser instance;
		public static Purchaser Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// True only after OnInitialized has stored a controller, not merely once Initialize has
		/// created the instance.
		/// </summary>
		public static bool IsInitialized
		{
			get
			{
				return Instance != null && Instance.myStoreController != null;
			}
		}

		public IStoreController myStoreController;
		private IAppleExtensions m_AppleExtensions;

		private Product currentProduct;
		private ProductModel currentProductModel;


		public static event Action PurchaserInitialized;
		public static event Action PurchaseFailed;
		public static event Action PurchaseSuccedded;

		/// <summary>
		/// Called by Unity IAP when setup succeeds; the Apple extension's deferred-purchase
		/// listener is registered before PurchaserInitialized is raised.
		/// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			myStoreController = controller;
			m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
			m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
			if (PurchaserInitialized != null)
			{
				PurchaserInitialized();
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogError("On Purchaser Initialize Failed: " + error.ToString());
		}

		public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
		{
			Debug.Log(p.ToString());

			AnalyticsManager.Log_PurchaseFailed("OnPurchaseFailed --- " + p.ToString());
			if (PurchaseFailed != null)
			{
				PurchaseFailed();
			}
		}

		/// <summary>
		/// Each rejected case raises PurchaseFailed and returns Complete, so Unity IAP closes the
		/// transaction. A valid purchase returns Pending and stays open until SuccessPurchase or
		/// FailPurchase confirms it after PlayFab answers.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs eventArgs)
		{
			if (!IsInitialized)
			{
				if (PurchaseFailed != null)
				{
					PurchaseFailed();
				}

				AnalyticsManager.Log_PurchaseFailed("Purchase Failed. Purchaser not initialized.");
				return PurchaseProcessingResult.Complete;
			}

			if (eventArgs.purchasedProduct == null)
			{
				Debug.LogWarning("Attempted to process purchasewith unknown product. Ignoring");
				if (PurchaseFailed != null)
				{
					PurchaseFailed();
				}
				AnalyticsManager.Log_PurchaseFailed("Purchase Failed. Attempted to process purchasewith unknown product.");
				return PurchaseProcessingResult.Complete;
			}

			if (string.IsNullOrEmpty(eventArgs.purchasedProduct.receipt))
			{
				Debug.LogWarning("Attempted to process purchase with no receipt: ignoring");
				if (PurchaseFailed != null)
				{
					PurchaseFailed();
				}

				AnalyticsManager.Log_PurchaseFailed("Purchase Failed. Attempted to process purchase with no receipt");
				return PurchaseProcessingResult.Complete;
			}

			// Kept as a fallback for SuccessPurchase when the PurchaseEventArgs cannot be
			// recovered from the callback.
			currentProduct = eventArgs.purchasedProduct;

			ValidateAndroidPurchase(eventArgs);

			return PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// A second call after setup only raises PurchaserInitialized again. Products that are not
		/// real-money purchases are left out, and every registered product is a consumable.
		/// </summary>
		public static void Initialize(System.Collections.ObjectModel.ReadOnlyCollection<ProductModel> products)
		{
			if (IsInitialized)
			{
				if (PurchaserInitialized != null)
				{
					PurchaserInitialized();
				}
				return;
			}

			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			foreach (var product in products)
			{
				if (product.IsRealMoneyPurchase)
				{
					builder.AddProduct(product.id, ProductType.Consumable);
				}
			}
			// The new instance is stored before Unity IAP finishes, so Instance is set while
			// IsInitialized is still false.
			instance = new Purchaser();
			UnityPurchasing.Initialize(instance, builder);
		}

		/// <summary>
		/// Requires a set controller, which StoreCheckout checks through IsInitialized. The model
		/// is looked up again from the catalog by ID, and the first result is kept for
		/// SuccessPurchase.
		/// </summary>
		public void TryToBuy(ProductModel product)
		{
			var productModel = PlayFabCatalog.Instance.GetProducts(new string[] { product.id });
			currentProductModel = productModel[0];

			myStoreController.InitiatePurchase(product.id);
		}

		/// <summary>
		/// e comes from the validation request's CustomData; when it is null, the fallbacks stored
		/// by ProcessPurchase and TryToBuy are used. PurchaseSuccedded is raised before the pending
		/// purchase is confirmed.
		/// </summary>
		void SuccessPurchase(PurchaseEventArgs e)
		{
			if (PurchaseSuccedded != null)
			{
				PurchaseSuccedded();
			}
            
			myStoreController.ConfirmPendingPurchase(e != null ? e.purchasedProduct : currentProduct);
			// The model is that of the product validated here: a purchase the store delivers again
			// at start had no TryToBuy this session, and a later one may have run since.
			ProductModel productModel = e != null ? PlayFabCatalog.Instance.GetProducts(new string[] { e.purchasedProduct.definition.id })[0] : currentProductModel;
			if (e != null)
			{
				NotificationManager.PostNotification(this, "StoreManagerProductPurchased", e);
			}

			AnalyticsManager.LogPurchase(new StoreProduct(productModel.CatalogRef), "Backgammon", "InAppPurchase");

			// The first-purchase events are logged once the player's profile has answered.
			IsFirstPurchase(() =>
			{
				Dictionary<string,object> dict = new Dictionary<string, object>()
				{
					{"SKU", productModel.id},
				};

				PlayFabManager.LogEvent("Purchases_FirstIAP_SKU", dict);
				AnalyticsManager.LogFacebookEvent("Purchases_FirstIAP_SKU", parameters: dict);

				// Requires a User component in the loaded scenes when the profile callback runs.
				User Myuser = UnityEngine.Object.FindObjectOfType<User>();
				dict = new Dictionary<string, object> ()
				{
					{ 
						"Player_Level", Myuser.GetPlayerLevel()
					}
				};
				
				PlayFabManager.LogEvent("Purchases_FirstIAP_Level", dict);
				AnalyticsManager.LogFacebookEvent("Purchases_FirstIAP_Level", parameters: dict);
			});

			currentProduct = null;
		}

		void ValidateIOSPurchase(PurchaseEventArgs e)
		{

			var receipt = m_AppleExtensions.GetTransactionReceiptForProduct(e.purchasedProduct);

			PlayFabClientAPI.ValidateIOSReceipt(new ValidateIOSReceiptRequest
			{
				CurrencyCode = e.purchasedProduct.metadata.isoCurrencyCode,
				PurchasePrice = (int)(e.purchasedProduct.metadata.localizedPrice * 100),
				ReceiptData = receipt,
			}, SuccessPurchaseIOS, error => FailPurchase(error, e), e);
		}

		void ValidateAndroidPurchase(PurchaseEventArgs e)
		{
			GooglePurchase purchase = GooglePurchase.FromJson(e.purchasedProduct.receipt);

			// The price is sent in hundredths of the currency unit: a localized price of 4.99
			// becomes 499. Passing e as custom data lets the success callback recover the
			// purchase.
			PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest
			{
				CurrencyCode = e.purchasedProduct.metadata.isoCurrencyCode,
				PurchasePrice = (uint)(e.purchasedProduct.metadata.localizedPrice * 100),
				ReceiptJson = purchase.PayloadData.json,
				Signature = purchase.PayloadData.signature
			}, SuccessPurchaseAndroid, error => FailPurchase(error, e), e);
		}

		void SuccessPurchaseIOS(ValidateIOSReceiptResult obj)
		{
			SuccessPurchase(obj.CustomData as PurchaseEventArgs);
		}
		void SuccessPurchaseAndroid(ValidateGooglePlayPurchaseResult obj)
		{
			SuccessPurchase(obj.CustomData as PurchaseEventArgs);
		}

		/// <summary>
		/// The pending purchase is confirmed even on failure, so Unity IAP treats it as processed,
		/// and currentProduct is cleared.
		/// </summary>
		void FailPurchase(PlayFabError obj, PurchaseEventArgs e)
		{
			if (PurchaseFailed != null)
			{
				PurchaseFailed();
			}

			Debug.LogError(obj.ErrorMessage);
			AnalyticsManager.Log_PurchaseFailed("FailPurchase --- " + obj.ErrorMessage);
			myStoreController.ConfirmPendingPurchase(e.purchasedProduct);
			currentProduct = null;
		}

		/// <summary>
		/// Logged as a failed purchase, but no PurchaseFailed event is raised.
		/// </summary>
		void OnDeferred(Product item)
		{
			AnalyticsManager.Log_PurchaseFailed("Purchase deferred: " + item.definition.id);
			Debug.Log("Purchase deferred: " + item.definition.id);
		}

		/// <summary>
		/// onFirstPurchase runs only when the profile reports a lifetime USD value of exactly 0; a
		/// missing value or a lookup error skips it, and the error is only logged.
		/// </summary>
		private void IsFirstPurchase(Action onFirstPurchase)
		{
			PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest()
			{
				PlayFabId = PlayFabManager.PlayFabId
	        },(GetPlayerProfileResult result ) =>{

	        	if(result.PlayerProfile.TotalValueToDateInUSD.HasValue && result.PlayerProfile.TotalValueToDateInUSD == 0)
				{
	            	onFirstPurchase();
				}

	        },(PlayFabError error) => 
			{
					Debug.Log(error.ErrorMessage);
			});
		}
	}

	/// <summary>
	/// JsonUtility fills these fields by matching names, so renaming one breaks parsing.
	/// </summary>
	public class JsonData
	{
		public string orderId;
		public string packageName;
		public string productId;
		public long purchaseTime;
		public int purchaseState;
		public string purchaseToken;
	}

	public class PayloadData
	{
		public JsonData JsonData;

		public string signature;
		public string json;

		/// <summary>
		/// The Payload string holds JSON with json and signature fields, and json is itself JSON,
		/// parsed into JsonData.
		/// </summary>
		public static PayloadData FromJson(string json)
		{
			PayloadData payload = JsonUtility.FromJson<PayloadData>(json);
			payload.JsonData = JsonUtility.FromJson<JsonData>(payload.json);
			return payload;
		}
	}

	public class GooglePurchase
	{
		public PayloadData PayloadData;

		public string Store;
		public string TransactionID;
		public string Payload;

		/// <summary>
		/// Parses the outer receipt, then its Payload string, giving the two-level structure that
		/// ValidateAndroidPurchase reads.
		/// </summary>
		public static GooglePurchase FromJson(string json)
		{
			GooglePurchase purchase = JsonUtility.FromJson<GooglePurchase>(json);
			purchase.PayloadData = Zalnorel.Backgammon.Store.PayloadData.FromJson(purchase.Payload);
			return purchase;
		}
	}
}
