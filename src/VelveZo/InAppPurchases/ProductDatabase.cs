/*
 * Keeps purchasable products as database entries and looks them up by position or by product ID.
 */
using UnityEngine;

using VelveZo.Core.Database;

namespace VelveZo.InAppPurchases
{
    [CreateAssetMenu(menuName = "VelveZo/Product Database")]
    public class ProductDatabase : DatabaseAsset<ProductEntry> 
    {
        public PurchasableProduct GetProductByIndex(int index)
        {
            return GetEntryAt(index).product;   
        }

        public PurchasableProduct GetProductByName(string productID)
        {
            return GetEntryByName(productID).product;
        }
    }

    [System.Serializable]
    public class ProductEntry : DatabaseEntry
    {
        [SerializeField] private PurchasableProduct _product;

        public override string name
        {
            // An entry with a product is named by that product's ID; an entry without one falls
            // back to the base name.
            get { return product == null ? base.name : product.productID; }
        }

        public PurchasableProduct product
        {
            get { return _product; }
            set { _product = value; }
        }
    }
}
