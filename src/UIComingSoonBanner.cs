/*
 * Fills a promotional banner from RalraniaComingSoonBanner data. It sets the title and height,
 * wires an optional link, and requests the image asynchronously. OnBannerLoaded swaps out the
 * default image when a Texture2D or Sprite arrives. Banners with a country restriction stay hidden
 * until the player's country code comes back from the PlayFab manager and is found in the allowed
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelveZo.Core.GameInstancing;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable set of location fields, with every value kept as a string.
/// </summary>
[Serializable]
public class LocationInfo
{
    public string ip;
    public string country_code;
    public string country_name;
    public string region_code;
    public string region_name;
    public string city;
    public string zip_code;
    public string time_zone;
    public string latitude;
    public string longitude;
    public string metro_code;
}

public class UIComingSoonBanner : MonoBehaviour
{
    [Header ("Internal References")]
    public Image Banner;
    public Text Title;
    public Image DefaultImage;
    public Transform BannerParent;
    public Button URLButton;
    public LayoutElement Layout;
    public AspectRatioFitter BannerAspectRatioFitter;

    private Coroutine _loadingCoroutine;

    private void Awake ()
    {
        Banner.gameObject.SetActive (false);
        DefaultImage.gameObject.SetActive (true);
    }

    public void Init (RalraniaComingSoonBanner bannerInfo)
    {
        bannerInfo.Banner.RequestObject (OnBannerLoaded);

        Title.text = bannerInfo.Title;
        Layout.preferredHeight = bannerInfo.Height;

        // An empty title hides the whole BannerParent, not just the text.
        if (string.IsNullOrEmpty(bannerInfo.Title))
        {
            BannerParent.gameObject.SetActive (false);
        }

        if (string.IsNullOrEmpty (bannerInfo.URL))
        {
            // Without a URL the button component is disabled, so taps do nothing.
            URLButton.enabled = false;
        }
        else
        {
            URLButton.onClick.AddListener (()=> { Application.OpenURL (bannerInfo.URL); });
        }

        if(bannerInfo.HasCountryRestriction()) {
            ApplyCountryRestriction(bannerInfo.GetAllowedCountryCodes());
        }

    }

    private void ApplyCountryRestriction(List<string> allowedRegions) {

        // Logs the allowed codes separated by spaces, for example "Allowed regions: US CA ".
        var allowedRegionsString = "Allowed regions: ";
        foreach (var r in allowedRegions)
        {
            allowedRegionsString += r + " ";
        }
        Debug.Log(allowedRegionsString);

        // Disable banner until region is determined
        this.gameObject.SetActive(false);

        // Without a GameManager the banner stays hidden. With one, it reappears only if the
        // returned code, uppercased, is in the list, so list entries must be uppercase to match.
        if (GameManager.main != null)
        {
            var gameController = GameManager.main.gameController as RalraniaGameController;
            gameController.playFabManager.GetCountryCode((countryCode) => {
                if(countryCode != null && allowedRegions.Contains(countryCode.ToUpper())) {
                    this.gameObject.SetActive(true);
                }
            });
        }
    }

    private void OnBannerLoaded (UnityEngine.Object bannerObject)
    {
        Sprite sprite = null;

        if (bannerObject is Texture2D)
        {
            Texture2D texture = bannerObject as Texture2D;
            // A texture becomes a sprite covering its full size, with a centered pivot.
            sprite = Sprite.Create (texture, new Rect (0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
        }
        else
        {
            sprite = bannerObject as Sprite;
        }

        if (sprite != null)
        {
            Banner.sprite = sprite;
            Banner.gameObject.SetActive (true);
            DefaultImage.gameObject.SetActive (false);
            // The fitter gets width over height, so a 1200×400 image gives 3.
            BannerAspectRatioFitter.aspectRatio = sprite.rect.width / sprite.rect.height;
        }
        else
        {
            // Any other object type leaves the default image showing.
            Debug.LogError (string.Format ("Unexpected format for bundled banner image {0}", bannerObject));
        }
    }
}
