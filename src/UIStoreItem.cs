/*
 * Fills one store row from a product's info, sets its badge and colours, and wires its buy button
 * to report the product ID.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VelveZo.Core.Utilities.Common;
using VelveZo.InAppPurchases;

public class UIStoreItem : MonoBehaviour
{
    [Header("Internal References")]
    [SerializeField]
    private Image _productDisplayImage;
    [SerializeField]
    private Text _productDisplayName;
    [SerializeField]
    private Text _productDescription;
    [SerializeField]
    private Text _productPrice;
    [SerializeField]
    private Image _productBackground;
    [SerializeField]
    private Button _buyButton;
    [SerializeField]
    private Image _productFrame;
    [SerializeField]
    private GameObject _badgeObject;
    [SerializeField]
    private Text _badgeText;
    [SerializeField]
    private Image _badgeImage;
    [SerializeField]
    private GameObject _badgePaddingObject;

    public void Init(ProductInfo productInfo, Action<string> buyItemCallback)
    {
        _productDisplayName.text = productInfo.localizedProductName;
        _productDescription.text = productInfo.productMetadata.localizedDescription;
        _productDisplayImage.sprite = productInfo.displaySprite;
        _productPrice.text = productInfo.productMetadata.localizedPriceString;

        // The badge and its padding object are always turned on and off together.
        if(productInfo.storeDisplayInfo.HasBadge)
        {
            _badgeObject.SetActive(true);
            _badgePaddingObject.gameObject.SetActive(true);
            _badgeImage.color = productInfo.storeDisplayInfo.BadgeColor;
            _badgeText.text = productInfo.storeDisplayInfo.BadgeText;
        }
        else
        {
            _badgeObject.SetActive(false);
            _badgePaddingObject.gameObject.SetActive(false);
        }

        _productFrame.color = productInfo.storeDisplayInfo.PrimaryColor;
        _productBackground.color = productInfo.storeDisplayInfo.SecondaryColor;

        // Renaming the GameObject makes each row identifiable by product ID in the hierarchy.
        name = "Store Item " + productInfo.productID;

        // The listener is added, not replaced, so every Init call adds one more. The lambda
        // captures productInfo and passes only its ID.
        _buyButton.onClick.AddListener(() => buyItemCallback(productInfo.productID));
    }

    /// <summary>
    /// Reading or setting this goes straight to the buy button's interactable flag and leaves the
    /// rest of the row unchanged.
    /// </summary>
    public bool Interactable
    {
        set { _buyButton.interactable = value; }
        get { return _buyButton.interactable; }
    }
}
