using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The menu's banner: created, loaded and shown when the menu starts. Panels hide it through reklamObjesi.
/// </summary>
public class BannerReklam : MonoBehaviour
{
    public string adUnitId;
    public BannerView reklamObjesi;

    void Start()
    {
        reklamObjesi = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        reklamObjesi.LoadAd(new AdRequest());
        reklamObjesi.Show();
    }
}
