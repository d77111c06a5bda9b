/*
 * Holds an in-app product's settings in a ScriptableObject, plus plain classes used to present it
 * in a store. PurchasableProduct stores one shared ID and separate per-store IDs, and its ID
 * option decides which of them the store getters return. ProductInfo pairs a product ID with the
 * store's metadata, a sprite and optional colors and badge for display.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

using VelveZo.Core;

namespace VelveZo.InAppPurchases
{
    public class ProductStoreDisplayInfo
    {
        private Color _primaryColor;
        private Color _secondaryColor;
        private string _badgeText;
        private Color _badgeColor;

        /// <summary>
        /// Leaves the badge text empty, so HasBadge is false.
        /// </summary>
        public ProductStoreDisplayInfo(Color primaryColor, Color secondaryColor)
        {
            _primaryColor = primaryColor;
            _secondaryColor = secondaryColor;
            _badgeText = string.Empty;
            _badgeColor = Color.white;
        }

        public ProductStoreDisplayInfo(Color primaryColor, Color secondaryColor, string badgeText, Color badgeColor)
        {
            _primaryColor = primaryColor;
            _secondaryColor = secondaryColor;
            _badgeText = badgeText;
            _badgeColor = badgeColor;
        }

        public Color PrimaryColor { get { return _primaryColor; } }
        public Color SecondaryColor { get { return _secondaryColor; } }
        public Color BadgeColor { get { return _badgeColor; } }
        public string BadgeText { get { return _badgeText; } }

        /// <summary>
        /// Only non-empty text counts as a badge; null and empty text both mean no badge.
        /// </summary>
        public bool HasBadge { get { return !string.IsNullOrEmpty(_badgeText); } }
    }

    public class ProductInfo
    {
        private string _productID;
        private ProductMetadata _metaData;
        private Sprite _displaySprite;
        private ProductStoreDisplayInfo _storeDisplayInfo;

        public ProductInfo(string productID, ProductMetadata metaData, Sprite displaySprite, ProductStoreDisplayInfo storeDisplayInfo = null)
        {
            _productID = productID;
            _metaData = metaData;
            _displaySprite = displaySprite;
            // Display info may be null when the caller omits it.
            _storeDisplayInfo = storeDisplayInfo;
        }

        public ProductMetadata productMetadata
        {
            get { return _metaData; }
        }

        public string localizedProductName
        {
            get
            {
                string productName = productMetadata.localizedTitle;
                // Drops everything from the first '(' onward and trims, so "Gem Pack (My Game)"
                // becomes "Gem Pack". A title starting with '(' gives an empty string.
                if (productName.Contains("("))
                {
                    productName = productName.Substring(0, productName.IndexOf("(")).Trim();
                }
                return productName;
            }
        }

        public Sprite displaySprite
        {
            get { return _displaySprite; }
        }

        public string productID
        {
            get { return _productID; }
        }

        public ProductStoreDisplayInfo storeDisplayInfo { get { return _storeDisplayInfo; } }
    }

    public class PurchasableProduct : ScriptableObject
    {
        //----------------------------------------
        // Private
        //----------------------------------------
        [SerializeField] private ProductType _productType;
        /// <summary>
        /// Decides which ID fields the store-specific getters read.
        /// </summary>
        [SerializeField] private ProductIDOptions _productIDOption;

		[Space]
		[SerializeField] private Sprite _productDisplaySprite;
		[SerializeField] private string _productID 				= string.Empty;
		/// <summary>
		/// These per-store IDs are read only when the ID option is not Universal.
		/// </summary>
		[SerializeField] private string _productIDAppleAppStore	= string.Empty;
		[SerializeField] private string _productIDGooglePlay	= string.Empty;

		[SerializeField] private Color _productPrimaryColor		= Color.yellow;
		[SerializeField] private Color _productSecondaryColor	= Color.green;
		[SerializeField] private Color _productBadgeColor		= Color.red;
		[SerializeField] private string _productBadgeText		= string.Empty;

		//----------------------------------------
        // Public
        //----------------------------------------
        public string productID{ get { return _productID; } }
		public ProductType productType{ get { return _productType; } }
        public ProductIDOptions productIDOption { get { return _productIDOption; } }

		public string productIDAppleAppStore
		{
			// With Universal, both store getters return the shared _productID and ignore the
			// per-store fields. Any other option returns the Apple field as stored, even if it is
			// empty.
			get { return productIDOption == ProductIDOptions.Universal ? _productID : _productIDAppleAppStore; }
		}

		public string productIDGooglePlay
		{
			get { return productIDOption == ProductIDOptions.Universal ? _productID : _productIDGooglePlay; }
		}

		public Sprite productDisplaySprite { get { return _productDisplaySprite; } }

		public Color productPrimaryColor { get { return _productPrimaryColor; } }
		public Color productSecondaryColor { get { return _productSecondaryColor; } }
		public Color productBadgeColor { get { return _productBadgeColor; } }
		public string productBadgeText { get{ return _productBadgeText; } }

		/// <summary>
		/// Follows the same rule as ProductStoreDisplayInfo.HasBadge: null or empty text means no
		/// badge.
		/// </summary>
		public bool productHasBadge { get { return !string.IsNullOrEmpty(_productBadgeText); } }


        private float GetHeightFactor()
        {
            // Starts at 3 and adds 1 for a badge. It then adds 1+5 for PlatformDependent or 1+3
            // for Universal. For example, Universal with a badge gives 3+1+1+3 = 8, and
            // PlatformDependent without a badge gives 3+1+5 = 9.
            float total = 3;

            if (productHasBadge)
            {
                total += 1;
            }

            switch(productIDOption)
            {
                case ProductIDOptions.PlatformDependent:
                    return total + 1 + 5;
                case ProductIDOptions.Universal:
                    return total + 1 + 3;
                // Any other option value logs an error but still returns a number: the running
                // total plus 1.
                default:
                    Debug.LogError("Unknown product ID option " + productIDOption);
                    return total + 1;
            }
        }
    }
}
