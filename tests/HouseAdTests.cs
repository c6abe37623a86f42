/*
 * Runs the banner and fullscreen house ads against the HouseAdServer that GameTest starts, and
 * counts its logged requests by query fragments. The constructor clears the opened URL and the
 * request log, and Dispose clears the installed-package set, so no test sees another test's
 * traffic or packages. The fullscreen tests follow the whole sequence: install check, load,
 * impression with a timeout stored in PlayerPrefs, and then a click or close that restores
 * Time.timeScale and destroys the ad.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HouseAdTests : GameTest, IDisposable
{
    /// <summary>
    /// Ads is static and shared by every test, so its request list must be emptied here or Asked
    /// would count requests from earlier tests.
    /// </summary>
    public HouseAdTests() { Application.openedURL = null; Ads.requests.Clear(); }

    public void Dispose() { AndroidJavaObject.installedPackages.Clear(); }

    /// <summary>
    /// Counts logged requests that contain the fragment anywhere, so "load=" also matches
    /// "load=1&amp;".
    /// </summary>
    static int Asked(string part) { return Ads.requests.Count(r => r.Contains(part)); }

    [Fact]
    public void BannerLoadsFadesInAndATapOpensItsLink()
    {
        Load("Garage");
        Engine.Step(2);
        dfWebSprite sprite = Find<HouseAdDaikon>().thisSprite;
        Assert.NotNull(sprite.Texture);
        // After two frames the banner is fading in, with opacity between 0.01 and 0.5. Twenty
        // frames later it is fully opaque.
        Assert.InRange(sprite.Opacity, 0.01f, 0.5f);
        Engine.Step(20);
        Assert.Equal(1, sprite.Opacity);

        Find<HouseAdDaikon>().Click();
        Engine.Step();
        Assert.Equal(HouseAdServer.Ads[0][1], Application.openedURL);
    }

    [Fact]
    public void BannerTapDoesNothingBeforeLoadingNorForALinkNotWeb()
    {
        // The scene is loaded without stepping, so the publication code can be changed before
        // Start runs. A click before the banner has loaded sends no givelink request, and a click
        // afterwards sends one but opens no URL.
        Engine.LoadScene("Garage");
        Find<Account>().publicationCodes.houseAd = "b";
        Engine.Step();
        Find<HouseAdDaikon>().Click();
        Engine.Step(2);
        Assert.Equal(0, Asked("givelink=1"));

        Find<HouseAdDaikon>().Click();
        Engine.Step();
        Assert.Equal(1, Asked("givelink=1"));
        Assert.Null(Application.openedURL);
    }

    [Fact]
    public void FullscreenAdChecksInstallFirstThenShowsAndClickOpensIt()
    {
        Load("Garage");
        dfWebSprite sprite = Find<FullscreenHouseAdDaikon>().thisSprite;
        // The first garage visit sends only the install check and no load. After 5 frames the
        // fullscreen ad object is gone and its sprite hidden.
        Assert.Equal(1, Asked("installcheck=1"));
        Assert.Equal(0, Asked("load="));
        Engine.Step(5);
        Assert.Null(Find<FullscreenHouseAdDaikon>());
        Assert.False(sprite.IsVisible);

        // The second visit shows the ad, pauses with timeScale 0, reports the impression for ad 1,
        // and stores vginstshowtimeout about 1800 seconds ahead. The 1790 to 1800 range allows for
        // the clock moving during the test.
        Load("Garage");
        FullscreenHouseAdDaikon ad = Find<FullscreenHouseAdDaikon>();
        sprite = ad.thisSprite;
        Engine.Step(2);
        Assert.True(sprite.IsVisible);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, Asked("impressieok=1&spotid=garage-fullscreen&adid=1"));
        Assert.InRange(PlayerPrefs.GetInt("vginstshowtimeout") - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 1790, 1800);
        Engine.Step(20);
        Assert.Equal(1, sprite.Opacity);

        ad.Click();
        Engine.Step();
        Assert.Equal(1, Asked("clicked=1"));
        Assert.Equal(HouseAdServer.Ads[0][1], Application.openedURL);
        Assert.False(sprite.IsVisible);
        Assert.Equal(1, Time.timeScale);
        Engine.Step(5);
        // Unity's overloaded == is true for a destroyed object even while the reference is held,
        // which is how this detects destruction.
        Assert.True(ad == null);

        Load("Garage");
        Assert.Equal(2, Asked("installcheck=1"));
        Assert.Equal(1, Asked("load="));
    }

    [Fact]
    public void FullscreenAdSkipsInstalledAppsCloseResumesAndZeroIsNoAd()
    {
        // With vginstsecondtime set and the first ad's package installed, the load=1 request
        // yields ad 2.
        PlayerPrefs.SetInt("vginstsecondtime", 1);
        AndroidJavaObject.installedPackages.Add(HouseAdServer.Ads[0][0]);
        Load("Garage");
        Engine.Step(70);
        FullscreenHouseAdDaikon ad = Find<FullscreenHouseAdDaikon>();
        Assert.Equal(1, Asked("load=1&"));
        Assert.Equal(1, Asked("adid=2"));
        Assert.Equal(0, Time.timeScale);

        // closenow hides the ad and resumes time at once, opens no URL and sends no clicked
        // request. The object is destroyed within 5 frames.
        ad.closenow();
        Assert.False(ad.thisSprite.IsVisible);
        Assert.Equal(1, Time.timeScale);
        Engine.Step(5);
        Assert.True(ad == null);
        Assert.Null(Application.openedURL);
        Assert.Equal(0, Asked("clicked=1"));

        // With the timeout cleared and every ad's package installed, the load=3 request follows.
        // After 220 frames nothing is shown, the ad is destroyed and time runs normally.
        PlayerPrefs.SetInt("vginstshowtimeout", 0);
        AndroidJavaObject.installedPackages.UnionWith(HouseAdServer.Ads.Select(a => a[0]));
        Load("Garage");
        ad = Find<FullscreenHouseAdDaikon>();
        Engine.Step(220);
        Assert.Equal(1, Asked("load=3&"));
        Assert.Equal(1, Asked("installcheck=1"));
        Assert.False(ad.thisSprite.IsVisible);
        Assert.True(ad == null);
        Assert.Equal(1, Time.timeScale);
    }
}
