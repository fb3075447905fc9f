// Stand-in for Unity IAP's billing: Initialize answers on the next frame with the products asked for (Engine.Reset forgets the store); every purchase the game starts ends unpaid (OnPurchaseFailed, PaymentDeclined); only a test's own CompletePurchaseForTest completes one.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		static Store store;

		static UnityPurchasing() { Engine.onReset += () => store = null; }

		public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
		{
			Store next = store = new Store(_listener, _builder);
			NextFrame(() => {
				if (next.products.all.Length == 0) { _listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
				next.ready = true;
				Debug.Log("Billing: initialized with " + next.products.all.Length + " products");
				_listener.OnInitialized(next, next);
			});
		}

		// For tests only (nothing in the game or the start calls it): the store takes the payment for _productId and hands the purchase to the listener.
		public static PurchaseProcessingResult CompletePurchaseForTest(string _productId)
		{
			if (store == null || !store.ready) throw new InvalidOperationException("Billing is not initialized");
			Product product = store.products.all.FirstOrDefault(p => p.definition.id == _productId);
			if (product == null) throw new ArgumentException("No such product: " + _productId);
			string order = "TEST." + Guid.NewGuid().ToString("N");
			JObject payload = new JObject { ["json"] = new JObject { ["orderId"] = order, ["productId"] = _productId }.ToString(Newtonsoft.Json.Formatting.None), ["signature"] = "" };
			product.receipt = new JObject { ["Store"] = "GooglePlay", ["TransactionID"] = order, ["Payload"] = payload.ToString(Newtonsoft.Json.Formatting.None) }.ToString(Newtonsoft.Json.Formatting.None);
			Debug.Log("Billing: purchase of " + _productId + " completed by a test");
			return store.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		static void NextFrame(Action _action)
		{
			Action once = null;
			Store born = store;
			once = () => {
				Engine.onFrame -= once;
				if (born == store) try { _action(); } catch (Exception e) { Debug.LogException(e); }
			};
			Engine.onFrame += once;
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public readonly IStoreListener listener;
			public ProductCollection products { get; }
			public bool ready;

			public Store(IStoreListener _listener, ConfigurationBuilder _builder)
			{
				listener = _listener;
				products = new ProductCollection(_builder.products.Select(d => new Product(d)).ToArray());
			}

			public void InitiatePurchase(Product _product)
			{
				Debug.Log("Billing: purchase of " + _product.definition.id + " started; there is no payment here, it ends unpaid");
				NextFrame(() => listener.OnPurchaseFailed(_product, PurchaseFailureReason.PaymentDeclined));
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

			// No purchase is ever deferred (waiting for a parent's approval) here, so the listener has nothing to hear.
			public void RegisterPurchaseDeferredListener(Action<Product> _callback) { }
		}
	}
}
