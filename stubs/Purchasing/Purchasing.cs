// Stand-in for Unity IAP's types (UnityEngine.Purchasing and .Extension): products, listener and store interfaces, the configuration builder and the results.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
	public interface IStoreConfiguration { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { AppNotKnown, NoProductsAvailable, PurchasingUnavailable }
	public enum FakeStoreUIMode { StandardUser }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
		void OnInitializeFailed(InitializationFailureReason _error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e);
		void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product _product);
	}

	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RegisterPurchaseDeferredListener(Action<Product> _callback); }
	public interface IMicrosoftConfiguration : IStoreConfiguration { bool useMockBillingSystem { get; set; } }
	public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string _key); }

	public class ProductDefinition
	{
		public readonly string id;
		public readonly ProductType type;
		public ProductDefinition(string _id, ProductType _type) { id = _id; type = _type; }
	}

	// The store here has no catalogue: no titles or prices.
	public class ProductMetadata
	{
		public string localizedPriceString = string.Empty;
		public string isoCurrencyCode = string.Empty;
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Every product is purchasable here, while Unity IAP takes availableToPurchase from the
		/// store's answer, so a product the store does not know reads false there.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get { return receipt != null; } }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition _definition) { definition = _definition; }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(Product[] _all) { all = _all; }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product _product) { purchasedProduct = _product; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder : IMicrosoftConfiguration, IGooglePlayConfiguration
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public bool useMockBillingSystem { get; set; }
		internal string publicKey;

		public static ConfigurationBuilder Instance(IPurchasingModule _module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// Configure casts the builder itself to T, so only the two configuration interfaces it
		/// implements can be asked for and any other throws InvalidCastException; in Unity IAP the
		/// purchasing module supplies each store's configuration.
		/// </summary>
		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)this; }

		public void SetPublicKey(string _key) { publicKey = _key; }

		public ConfigurationBuilder AddProduct(string _id, ProductType _type)
		{
			if (!products.Exists(p => p.id == _id)) products.Add(new ProductDefinition(_id, _type));
			return this;
		}
	}
}
