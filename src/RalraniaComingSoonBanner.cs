/*
 * Serialized settings for one coming-soon banner: its bundled asset, title, height, link and an
 * optional list of allowed countries. The country codes are read back in upper case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelveZo.AssetBundleManagement;

/// <summary>
/// A "coming soon" banner of the episode list. With no allowed country codes it shows everywhere.
/// </summary>
[Serializable]
public class RalraniaComingSoonBanner
{
    [SerializeField] private AssetBundleObject _banner;
    [SerializeField] private string _title;
    [SerializeField] private float _height;
    [SerializeField] private string _url;
    /// <summary>
    /// Initialised so a freshly created banner has a list, though HasCountryRestriction still
    /// allows for null.
    /// </summary>
    [SerializeField] private List<string> _allowedCountryCodes = new List<string>();

    public AssetBundleObject Banner { get { return _banner; } }
    public string Title { get { return _title; } }
    public float Height { get { return _height; } }
    public string URL { get { return _url; } }

    public bool HasCountryRestriction()
    {
        return _allowedCountryCodes != null && _allowedCountryCodes.Count > 0;
    }

    public List<string> GetAllowedCountryCodes()
    {
        // Returns a new list on each call, so changes by the caller never reach the stored codes;
        // for example "gb" comes back as "GB".
        return _allowedCountryCodes.ConvertAll(code => code.ToUpper());
    }
}
