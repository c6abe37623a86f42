/*
 * Exercises UnibillManager's shop actions and checks their effect on Account money, diamonds, fuel
 * and the Ads flag, on PlayerPrefs, and on the open panels. Purchases go through the static
 * Unibiller events. An unfinished purchase must credit nothing, and CompletePurchaseForTest drives
 * the completed path. The refuel, page-link and video-ad actions are checked in both the Garage
 * and World scenes, and one test checks the shop with its inventory file removed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    static Account A { get { return Account.instance; } }

    /// <summary>
    /// Calls the named UnibillManager method through the same command path the console uses.
    /// </summary>
    static void Tap(string method)
    {
        Program.Run(new[] { "UnibillManager." + method });
    }

    static UnibillPack Pack(int n)
    {
        // Finds the scene object named "Pack" followed by n and returns its UnibillPack component.
        return Engine.sceneObjects.First(o => o.name == "Pack" + n).GetComponent<UnibillPack>();
    }

    [Fact]
    public void PacksShowTheirPackAndUnpaidPurchasesCreditNothing()
    {
        Load("Garage");
        Assert.Equal("1,000", Pack(1).Amount.Text);
        Assert.Equal("0.99", Pack(1).Price.Text);
        Assert.Equal("5,000", Pack(16).Amount.Text);
        Assert.Equal("24.99", Pack(16).Price.Text);

        var asked = new System.Collections.Generic.List<string>();
        Action<PurchasableItem> failed = i => asked.Add(i.Id);
        // Unibiller's event is static, so the handler is removed in finally. Otherwise it would
        // keep recording in later tests.
        Unibiller.onPurchaseFailed += failed;
        try
        {
            foreach (string m in new[] { "BuyPack", "BuyCoins" })
                for (int i = 1; i <= 6; i++) Tap(m + i);
            for (int i = 1; i <= 4; i++) Tap("SpecialOffer" + i);
        }
        finally { Unibiller.onPurchaseFailed -= failed; }
        // The sixteen taps request ids 21_p1 to 21_p16 in order, and the starting balances of 2500
        // money and 10 diamonds stay unchanged. GetInt returning the default of -1 shows that
        // nothing saved Money.
        Assert.Equal(Enumerable.Range(1, 16).Select(n => "21_p" + n), asked);
        Assert.Equal(2500, A.Money);
        Assert.Equal(10, A.Diamonds);
        Assert.False(A.Ads);
        Assert.Equal(-1, PlayerPrefs.GetInt("Money", -1));
    }

    [Fact]
    public void CompletedPurchasesCreditTheirPackOnceSaveAndRefreshTheTopBar()
    {
        Load("World");
        // Completing item 1 in World updates the race top bar to 5,000, and the reloaded garage
        // still has 5000 money.
        Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[1]);
        Assert.Equal("5,000", InterfaceManager.instance.topBar.Credits.Text);

        Load("Garage");
        Assert.Equal(5000, A.Money);
        // Each pack adds its Amount to money or to diamonds according to packType. Ads is reset
        // before each pack so the check sees only this pack's effect: indexes 2 to 5 and 8 onward
        // turn it on, and the value is saved as 1 or 0.
        for (int n = 0; n < 16; n++)
        {
            A.Ads = false;
            int money = A.Money, diamonds = A.Diamonds;
            UnibillManager.PackItem p = Find<UnibillManager>().PurchasableItems[n];
            bool isMoney = p.packType == UnibillManager.PackType.Money;
            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[n]);
            Assert.Equal(money + (isMoney ? p.Amount : 0), A.Money);
            Assert.Equal(diamonds + (isMoney ? 0 : p.Amount), A.Diamonds);
            Assert.Equal(n is >= 2 and <= 5 or >= 8, A.Ads);
            Assert.Equal(A.Ads ? 1 : 0, PlayerPrefs.GetInt("Ads"));
        }
        Assert.Equal(A.Money, PlayerPrefs.GetInt("Money"));
        Assert.Equal(A.ConvertMoney(A.Money), A.topBar.Credits.Text);
        Assert.Equal(A.ConvertMoney(A.Diamonds), A.topBar.Diamonds.Text);
    }

    [Fact]
    public void RefuelForCashFillsTheTankOnlyWhenMoneyExceedsThePrice()
    {
        Load("Garage");
        Garage g = Garage.instance;
        g.OpenGoToShopForFuel();
        Engine.Step(30);
        // With 2500 money and 5 fuel, the refuel fills the tank to 10, saves 2000 money and closes
        // the fuel shop.
        Tap("RefuelForCash");
        Engine.Step(30);
        Assert.False(g.FuelShop.IsVisible);
        Assert.Equal(10, A.Fuel);
        Assert.Equal(2000, A.Money);
        Assert.Equal(2000, PlayerPrefs.GetInt("Money"));
        Assert.Equal("10/10", A.topBar.FuelBar.Text);

        // The successful refuels cost 500 for 5 missing units and 100 for 1. Ten missing units
        // therefore cost 1000, and exactly 1000 money is refused with GoToShop.
        A.Fuel = 0;
        A.Money = 1000;
        Tap("RefuelForCash");
        Engine.Step(30);
        Assert.True(g.GoToShop.IsVisible);
        Assert.Equal(0, A.Fuel);
        Assert.Equal(1000, A.Money);

        // In World the same action closes InterfaceManager's Shop instead of the garage fuel shop.
        Load("World");
        InterfaceManager ui = InterfaceManager.instance;
        ui.Shop.IsVisible = true;
        A.Fuel = 9;
        Tap("RefuelForCash");
        Assert.False(ui.Shop.IsVisible);
        Assert.Equal(1900, A.Money);
        A.Fuel = 0;
        A.Money = 1000;
        Tap("RefuelForCash");
        Assert.True(ui.GoToShop.IsVisible);
        Assert.Equal(0, A.Fuel);
    }

    [Fact]
    public void ThePageLinkAndVideoAdsRefuelOrPay()
    {
        Load("World");
        InterfaceManager.instance.Shop.IsVisible = true;
        // The page link opens a Facebook URL, closes the shop and saves a full tank and the
        // FacebookRefuel flag.
        Tap("RefuelForFacebook");
        Assert.StartsWith("https://www.facebook.com/", Application.openedURL);
        Assert.False(InterfaceManager.instance.Shop.IsVisible);
        Assert.Equal(10, PlayerPrefs.GetInt("Fuel"));
        Assert.Equal(1, PlayerPrefs.GetInt("FacebookRefuel"));

        // DoubleRewardForAd adds this race's 300 earnings again (2500 becomes 2800), and
        // CoinsForAd adds 500. RefuelForAd fills the tank without charging money.
        A.currentRaceDoekoez = 300;
        Tap("DoubleRewardForAd");
        Assert.Equal(2800, A.Money);
        Tap("CoinsForAd");
        Assert.Equal(3300, A.Money);
        A.Fuel = 1;
        Tap("RefuelForAd");
        Assert.Equal(10, A.Fuel);
        Assert.Equal(3300, A.Money);
        Assert.Equal(3300, PlayerPrefs.GetInt("Money"));
        Assert.Equal("3,300", A.topBar.Credits.Text);
    }

    [Fact]
    public void WithoutTheInventoryTheManagerDisablesItself()
    {
        // The inventory file is renamed back in finally so later tests find it. Without it, the
        // manager deactivates its own object and a completed purchase credits nothing.
        string f = Path.Combine(AppContext.BaseDirectory, "Resources", "unibillInventory.json.txt");
        File.Move(f, f + ".off");
        try { Load("Garage"); }
        finally { File.Move(f + ".off", f); }
        Assert.False(Engine.sceneObjects.First(o => o.name == "UnibillManager").activeSelf);
        Unibiller.CompletePurchaseForTest(new PurchasableItem { Id = "21_p1" });
        Assert.Equal(2500, A.Money);
    }
}
