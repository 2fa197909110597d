using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Loads an interstitial when the scene starts; InstertitialReklamiGoster shows it once it has loaded, then loads
/// the next.
/// </summary>
public class InstertitialReklam : MonoBehaviour
{
    public string adUnitId;
    InterstitialAd reklamObjesi;

    void Start()
    {
        ReklamYukle();
    }

    void ReklamYukle()
    {
        reklamObjesi = new InterstitialAd(adUnitId);
        reklamObjesi.LoadAd(new AdRequest());
    }

    public IEnumerator InstertitialReklamiGoster()
    {
        while (!reklamObjesi.IsLoaded())
        {
            yield return null;
        }

        reklamObjesi.Show();
        ReklamYukle();
    }
}
