using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using VelveZo.Core;
using System.Linq;

namespace VelveZo.InAppPurchases
{
    /// <summary>
    /// Initializes the in-app purchasing service. 
    /// </summary>
    public class PurchasingManager : IStoreListener
    {
        // Public/Global.
        protected ProductDatabase _productDatabase;

        // Private.
        static string _purchasingManagerDebug = "[PurchasingManager]:";

        /// <summary>
        /// Null until Unity IAP calls OnInitialized; together with the extension provider this is
        /// what isInitialized checks.
        /// </summary>
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;
        private Action<bool> _initializationCallback;

        /// <summary>
        /// Initialize the Purchasing Manager class.
        /// </summary>
        /// <param name="productDatabase">Product identifier (name) database.</param>
        /// <param name="successCallback">Callback that receives success or failure upon initialization completion.</param>
        public PurchasingManager(ProductDatabase productDatabase, Action<bool> successCallback = null)
        {
            _productDatabase = productDatabase;
            _initializationCallback = successCallback;

            // Initialize runs only when a database is given, so the callback fires later from
            // OnInitialized or OnInitializeFailed. Without a database it fires at once with false.
            if (_productDatabase != null) {
                
                Initialize();
                // This assignment repeats the one above and changes nothing, since Initialize only
                // starts the asynchronous setup and cannot call back before it.
                _initializationCallback = successCallback;
            } else {
             
                Debug.LogWarning(string.Format("{0} Product database not set. In-App purchasing is not initialized.", _purchasingManagerDebug));

                // Signal initialization complete.
                ActionHelper.FireAction<bool>(successCallback, false);
            }
        }

        /// <summary>
        /// Provides a list of all currently available products.
        /// </summary>
        /// <returns>The product information list.</returns>
        /// <param name="includeUnavailableItems">If set to <c>true</c> any items which are unavailable for purchase will be included as well.</param>
        public List<ProductInfo> GetAllProductInfo(bool includeUnavailableItems = false)
        {
            // Stays null when the store is not initialized, so callers must handle null as well as
            // an empty list.
            List<ProductInfo> listAllInfo = null;

            if (isInitialized) {
                
                listAllInfo = new List<ProductInfo>();

                List<string> listIDs = _productDatabase.GetEntryNames();

                for (int i = 0; i < listIDs.Count; i++)
                {
                    // GetProductInfo returns null for unknown or unavailable products, so those
                    // are skipped rather than added.
                    ProductInfo productInfo = GetProductInfo(listIDs[i], includeUnavailableItems);

                    if (productInfo != null)
                        listAllInfo.Add(productInfo);
                }

            } else {
                
                Debug.LogError(string.Format("{0} Store is not yet initialized.", _purchasingManagerDebug));
            }

            return listAllInfo;
        }

        /// <summary>
        /// Provides a the product information for a particular item.
        /// </summary>
        /// <returns>The product information on success, null otherwise</returns>
        /// <param name="productID">Product identifier (name).</param>
        /// <param name="overrideUnavailableItem">If set to <c>true</c> include in list of information regardless of availability.</param>
        public ProductInfo GetProductInfo(string productID, bool overrideUnavailableItem = false)
        {
            if (isInitialized) {
                
                // The catalogue entry supplies the display colours, badge and sprite, while the
                // store product supplies price metadata. Both are needed to build a ProductInfo.
                PurchasableProduct item = _productDatabase.GetProductByName(productID);

                Product product = _storeController.products.WithID(productID);

                // If the look up found a product for this device's upgrade stage
                if (product != null)
                {
                    // An unavailable product is still returned when the override is set. Either
                    // way the store must have found it.
                    if (product.availableToPurchase || overrideUnavailableItem)
                    {
                        ProductStoreDisplayInfo storeDisplayInfo = new ProductStoreDisplayInfo(item.productPrimaryColor, item.productSecondaryColor, item.productBadgeText, item.productBadgeColor);

                        return new ProductInfo(productID, product.metadata, item.productDisplaySprite, storeDisplayInfo);
                    }
                }

                // Reached both when the store has no such product and when it is unavailable
                // without the override.
                Debug.LogError(string.Format("{0} Could not get meta data for product {1}", _purchasingManagerDebug, productID));

            } else {
                
                Debug.LogError(string.Format("{0} Store is not yet initialized.", _purchasingManagerDebug));
            }

            return null;
        }

        /// <summary>
        /// Invoked when Unity IAP finished initializing.
        /// </summary>
        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Both references must be stored before the callback fires, because listeners may
            // query isInitialized or product info straight away.
            _storeController = controller;
            _storeExtensionProvider = extensions;

            ActionHelper.FireAction<bool>(_initializationCallback, true);
        }

        /// <summary>
        /// Invoked when Unity IAP failed to initialize.
        /// </summary>
        public virtual void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError(string.Format("{0} OnInitializeFailed InitializationFailureReason: {1}", _purchasingManagerDebug, error));

            ActionHelper.FireAction<bool>(_initializationCallback, false);
        }

        /// <summary>
        /// Invoked when a purchase is completed.
        /// </summary>
        /// <param name="args">Event data.</param>
        public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Get the Purchasable item corresponding to the IAP product.
            PurchasableProduct item = _productDatabase.GetProductByName(args.purchasedProduct.definition.id);

            // Make sure the corresponding game item for the purchasable IAP was found.
            if (item == null)
            {
                // An unknown product is still reported as Complete, so the store does not offer it
                // again on the next launch.
                Debug.LogError(string.Format("PurchaseProcessingResult: FAIL. Product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Invoked when a purchase attempt results in failure.
        /// </summary>
        /// <param name="product">The product involved in the failed purchased attempt.</param>
        /// <param name="failureReason">Failure reason provided during a failed purchase attempt.</param>
        public virtual void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Logs the store-specific ID, which can differ from the catalogue name for
            // platform-dependent products.
            Debug.LogError(string.Format("{0} OnPurchaseFailed: FAIL. Product: '{1}', PurchaseFailureReason: {2}", _purchasingManagerDebug, product.definition.storeSpecificId, failureReason));
        }

        #region Consumable, NonConsumable, Subscription, and RestorePurchases

        /// <summary>
        /// Buy a consumable product.
        /// </summary>
        /// <param name="productID">Product identifier.</param>
        protected void BuyConsumable(string productID)
        {
            // All three buy methods share one path; the product type was already registered from
            // the catalogue in Initialize.
            BuyProductID(productID);   
        }

        /// <summary>
        /// Buy a non-consumable product.
        /// </summary>
        /// <param name="productID">Product identifier.</param>
        protected void BuyNonConsumable(string productID)
        {
            BuyProductID(productID);   
        }

        /// <summary>
        /// Buy a subscription.
        /// </summary>
        /// <param name="productID">Product identifier.</param>
        protected void BuySubscription(string productID)
        {
            BuyProductID(productID);
        }

        /// <summary>
        /// Restores purchases previously made by this customer. Some platforms automatically restore purchases. Apple currently requires explicit purchase restoration for IAP, 
        /// conditionally displaying a password prompt. Is currently only supported on Apple's app stores (Mac and iOS).
        /// </summary>
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!isInitialized)
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.LogError("RestorePurchases FAIL. Not initialized.");
                // Restoring needs the extension provider, which is only set once initialization
                // succeeds.
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {

                    // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases
                    // are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
	            });

            } else {
                
                // Other platforms are only logged here; nothing is restored on them.
                Debug.LogError("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// <summary>
        /// Buy a product by its identifier.
        /// </summary>
        /// <param name="productId">Product identifier.</param>
        private void BuyProductID(string productId)
        {
            // If the store was never initialized, the purchase is refused and only logged.
            if (isInitialized) {

                // Lookup the corresponding product.
                Product product = _storeController.products.WithID(productId);

                // If the look up found a product for this device's upgrade stage
                if (product != null && product.availableToPurchase)
                {
                    // ... perform the purchase ...
                    _storeController.InitiatePurchase(product);

                } else if (product == null) {
                    
                    Debug.LogError("BuyProductID: FAIL. Not purchasing product. " + productId + " is not found.");

                } else if (!product.availableToPurchase) {
                    
                    // An existing but unavailable product is logged and not bought.
                    Debug.LogError("BoyProductID: FAIL. Product " + productId + " is not available for purchase.");
                }

            } else {
                
                Debug.LogError("BuyProductID FAIL. Not initialized.");
            }
        }
        #endregion

        #region Accessibility Methods

        /// <summary>
        /// Returns boolean flag indicating whether or not the in-app store is initialized and ready to use.
        /// </summary>
        protected bool isInitialized
        {
            // Both references are set together in OnInitialized, so either one being null means
            // initialization has not succeeded yet.
            get
            {
                // Return true if Unity IAP store controller and extension provider have been set.
                return (_storeController != null && _storeExtensionProvider != null);
            }
        }

        #endregion

        #region Purchasing Interface

        /// <summary>
        /// Begin the asynchronous process of initializing Unity IAP.
        /// </summary>
        void Initialize()
        {
            // If we haven't set up the Unity IAP system ...
            if (!isInitialized) {
                
                // ... begin preparation for Unity IAP initialization ...
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

                // ... which will trigger OnInitialized on successful completion ...
                for (int i = 0; i < _productDatabase.listRef.Count; i++)
                {
                    // Entries are read by index up to listRef.Count, so the list and
                    // GetProductByIndex must address the same entries.
                    PurchasableProduct item = _productDatabase.GetProductByIndex(i);

                    // An entry with any other ID option is skipped and never registered with the
                    // store, so it can be neither bought nor shown.
                    if (item.productIDOption == ProductIDOptions.PlatformIndependent) {
                        
                        // The Product ID will be the same on all platforms.
                        builder.AddProduct(item.productID, item.productType);  

                    } else if (item.productIDOption == ProductIDOptions.PlatformDependent) {

                        // Product IDs are store specific, and will be identified per platform via a dictionary.
                        builder.AddProduct(item.productID, item.productType, new IDs(){
                            { item.productIDAppleAppStore, AppleAppStore.Name },
                            { item.productIDGooglePlay, GooglePlay.Name },
                        });  
                    }
                }

                // ... with OnInitializeFailed executed upon failure.
                UnityPurchasing.Initialize(this, builder);
            }
        }

        #endregion
    }
}
