// Stand-in for Unity IAP (UnityEngine.Purchasing): the store opens with the products the builder
// added, each priced at StandardPurchasingModule.DefaultPrice, and every purchase
// fails as unpaid (PurchaseFailureReason.PaymentDeclined). Only a test's own call may make one
// purchase pay: StandardPurchasingModule.TestPaysNextPurchase = true makes the next purchase
// succeed through ProcessPurchase with a Google Play style receipt. Callbacks are delivered on the
// next frame through UnityEngine.Engine.Post.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		ExistingPurchasePending,
		ProductUnavailable,
		PaymentDeclined
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		string GetTransactionReceiptForProduct(Product product);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }

		public ProductDefinition(string id)
		{
			this.id = id;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }

		public ProductMetadata(decimal price, string currencyCode)
		{
			localizedPrice = price;
			isoCurrencyCode = currencyCode;
			// The price string is built here, for example "$0.99" for USD or "EUR 0.99" for EUR,
			// where Unity IAP takes the store's own localized string.
			localizedPriceString = (currencyCode == "USD" ? "$" : currencyCode + " ") + price.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> list;

		internal ProductCollection(List<Product> list)
		{
			this.list = list;
		}

		/// <summary>The product with this id, or null.</summary>
		public Product WithID(string id)
		{
			return list.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		/// <summary>Test only: when set, the next purchase pays (then it resets itself).</summary>
		public static bool TestPaysNextPurchase;

		/// <summary>The plain price of every product, in CurrencyCode.</summary>
		public static decimal DefaultPrice = 0.99m;
		public static string CurrencyCode = "USD";

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The modules passed in are ignored in this stub, whereas Unity IAP's builder takes its
		/// store from them.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		/// <summary>
		/// The product type is dropped in this stub, while Unity IAP keeps it on the
		/// ProductDefinition; adding an id again replaces the earlier definition.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = new List<Product>();
			foreach (var definition in builder.products)
			{
				products.Add(new Product(definition, new ProductMetadata(StandardPurchasingModule.DefaultPrice, StandardPurchasingModule.CurrencyCode)));
			}
			var store = new Store(listener, new ProductCollection(products));
			Engine.Post(() => {
				if (products.Count == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				}
				else
				{
					listener.OnInitialized(store, store);
				}
			});
		}

		/// <summary>The controller and its extensions (Apple's included, inert here).</summary>
		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			readonly List<Product> pending = new List<Product>();
			int transactions;

			public Store(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(string productId)
			{
				var product = products.WithID(productId);
				if (product == null)
				{
					Engine.Post(() => listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				if (pending.Contains(product))
				{
					Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
					return;
				}
				if (!StandardPurchasingModule.TestPaysNextPurchase)
				{
					Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
					return;
				}

				StandardPurchasingModule.TestPaysNextPurchase = false;
				transactions++;
				product.transactionID = "TEST." + transactions + "." + DateTime.UtcNow.Ticks;
				product.receipt = Receipt(product);
				pending.Add(product);
				Engine.Post(() => {
					if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
					{
						pending.Remove(product);
					}
				});
			}

			public void ConfirmPendingPurchase(Product product)
			{
				pending.Remove(product);
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return (T)(object)this;
			}

			/// <summary>
			/// The callback is never kept or called in this stub; Unity IAP calls it on Apple
			/// stores when a purchase is deferred for approval.
			/// </summary>
			public void RegisterPurchaseDeferredListener(Action<Product> callback)
			{
			}

			public string GetTransactionReceiptForProduct(Product product)
			{
				return product.receipt;
			}

			/// <summary>Unity IAP's receipt: Store, TransactionID and a Payload holding the store's json and signature.</summary>
			static string Receipt(Product product)
			{
				var purchaseJson = JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "orderId", product.transactionID },
					{ "productId", product.definition.id },
					{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
					{ "purchaseState", 0 },
					{ "purchaseToken", product.transactionID },
				});
				var payload = JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "json", purchaseJson },
					{ "signature", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("test:" + product.transactionID)) },
				});
				return JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "Store", "GooglePlay" },
					{ "TransactionID", product.transactionID },
					{ "Payload", payload },
				});
			}
		}
	}
}
