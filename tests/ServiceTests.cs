// Ads, remove ads, remote config, more games, social, analytics and the
// string decryptor; then their branches: a malformed remote value, the shutdown switch, the
// more-games cache, a paid purchase (ads removed), the test ad config and --no-fill.
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using CalbeTor;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test builds its own Game. Where Relaunch reassigns the variable, the finally block disposes
/// whichever Game it holds last. The Configuration, ZenConfigRequest, PlayerPrefs and Billing
/// values are read through static members after the Game is built, so a test that changes Billing
/// or the current culture must put it back.
/// </summary>
public class ServiceTests
{
    [Fact]
    public void AdConfigBannerAndTimedInterstitialWithAdBreak()
    {
        using (Game g = new Game("en", Server.Stock))
        {
            Assert.Contains("[ads] distribution lantara: 100", g.Log);
            // The distribution name is checked in playerprefs.json under the game's data folder,
            // so it has been written to storage and not only logged.
            Assert.Contains("lantara", File.ReadAllText(Path.Combine(g.Data, "playerprefs.json")));
            Assert.Contains("[ads] banner shown BOTTOM_Y_0", g.Do("tap BannerBtn"));

            // Early in play the game-over interstitial is only preloaded and the End screen has no
            // ad break.
            g.Do("tap PlayBtn");
            // The EndTests helper plays one game through to the End screen and returns the log it
            // collected. Here the interstitial is not yet due, so it is only loaded.
            string log = EndTests.PlayPlusOneToEnd(g);
            Assert.Contains("[ads] inter loaded", log);
            Assert.DoesNotContain("AdBreak", g.Show());
            Assert.DoesNotContain("[ads] inter shown", g.Log);

            // Once due: the ad break on entering the mode again, the game-over interstitial, and
            // after another period of play the End screen's ad break.
            g.Do("wait 90", "tap AgainBtn");
            Assert.Contains("AdBreak", g.Show());
            Assert.Contains("xx-InterAdsPos EndPressAgain", g.Do("wait 1"));
            // The extra "wait 50" inside the helper is the second period of play, after which the
            // game-over interstitial timing is enabled again.
            log = EndTests.PlayPlusOneToEnd(g, "wait 50");
            Assert.Contains("--ThreeTiming inter enter enable show", log);
            Assert.Contains("[analytics] event xx-InterTiming GameOver", log);
            Assert.Contains("AdBreak", g.Show());
            log = g.Do("wait 1");
            Assert.Contains("[ads] inter shown", log);
            Assert.Contains("xx-InterAdsPos EndStart", log);
            // One more second after the interstitial has shown clears the End screen's ad break.
            g.Do("wait 1");
            Assert.DoesNotContain("AdBreak", g.Show());
        }
    }

    [Fact]
    public void PurchaseAndRestoreRefused()
    {
        using (Game g = new Game())
        {
            // No product is paid, so the purchase fails. Sending the "90Seconds" info fires the
            // overlay's timed end at once, which removes the loading overlay and shows the fail
            // tip.
            Assert.Contains(": failed (unpaid)", g.Do("tap RemoveAdBtn"));
            // The overlay's 90-second end is started with the purchase.
            g.Do("info 90Seconds");
            string s = g.Show();
            Assert.DoesNotContain("LoadingOverlay", s);
            Assert.Contains("PopTipText: fail", s);
            Assert.Contains("RemoveAdBtn", s);
            // Restore finds no products, so the button stays and ad_removed is still 0.
            Assert.Contains("[billing] restore: 0 product(s)", g.Do("wait 3", "tap RestoreBtn"));
            s = g.Show();
            Assert.Contains("PopTipText: fail", s);
            Assert.Contains("RemoveAdBtn", s);
            Assert.Equal(0, PlayerPrefs.GetInt("ad_removed"));
        }
    }

    [Fact]
    public void RemoteConfigApplied_WithStoredPlayTime()
    {
        // The test does not use a using block because Relaunch replaces g.
        Game g = new Game("en", Server.Stock);
        try
        {
            Assert.Equal("no", ZenConfigRequest.Shutdown);
            Assert.Equal("googleplay", ZenConfigRequest.MarketId);
            // Index 1 of the rate array takes 1.5 from the served config, and index 0 keeps 1.
            Assert.Equal(1.5f, Configuration.CrazyTimeScoreRate[1]);
            Assert.Equal(1f, Configuration.CrazyTimeScoreRate[0]);
            Assert.Equal(5f, Configuration.CrazyAdWaitTimes);
            Assert.Equal(1, Configuration.CrazyFirstCheck);
            g.Do("wait 30");
            // After 30 seconds of waiting, the stored countTime is above 20, so the play time has
            // been saved.
            Assert.True(PlayerPrefs.GetFloat("countTime") > 20f);

            // AdTimeStore: the next launch goes on from the stored play time.
            g = g.Relaunch(Server.Stock);
            g.Do("tap ResetAD");
            // The number before the dash may be 20 or 21: the play time carried over from the
            // stored countTime. The 45 after it is the interstitial period from the served config.
            Assert.Matches(new Regex("LogShowText: 2[01]-45 i:1 v:1 0"), g.Show());
        }
        finally
        {
            g.Dispose();
        }
    }

    [Fact]
    public void MalformedRemoteValue_KeepsDefaults()
    {
        // A rate and a wait that do not parse, or are too small, are skipped; the keys after them
        // still apply.
        string server = Server.With("configitem", t => t.Replace("\"1.5\"", "\"1.5x\"").Replace("\"5\"", "\"0.5\""));
        using (Game g = new Game("en", server))
        {
            Assert.Equal(1f, Configuration.CrazyTimeScoreRate[1]);
            Assert.Equal(3f, Configuration.CrazyAdWaitTimes);
            Assert.Equal(1, Configuration.CrazyFirstCheck);
            g.Do("tap ResetAD");
            Assert.Contains("-45 i:1", g.Show());
        }
        // An interstitial period that does not parse keeps its default; the keys after it apply.
        server = Server.With("configitem", t => t.Replace("\"45\"", "\"45s\""));
        using (Game g = new Game("en", server))
        {
            Assert.DoesNotContain("FormatException", g.Log);
            Assert.Equal(1.5f, Configuration.CrazyTimeScoreRate[1]);
            Assert.Equal(1, Configuration.CrazyFirstCheck);
            g.Do("tap ResetAD");
            Assert.Contains("-60 i:1", g.Show());
        }
        // A device whose locale writes a decimal comma reads the server's dots the same.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (Game g = new Game("en", Server.Stock))
            {
                Assert.Equal(1.5f, Configuration.CrazyTimeScoreRate[1]);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ShutdownSwitch_RefusesPlay()
    {
        // The served shutdown value is switched from "no" to "yes". PlayBtn then leaves the scene
        // on Start and never writes the Count pref, but Settings still opens.
        using (Game g = new Game("en", Server.With("configitem", t => t.Replace("\"no\"", "\"yes\""))))
        {
            g.Do("tap PlayBtn");
            Assert.Equal("Start", Engine.ActiveScene);
            Assert.False(PlayerPrefs.HasKey("Count"));
            g.Do("tap SettingBtn");
            Assert.Equal("Setting", Engine.ActiveScene);
        }
    }

    [Fact]
    public void MoreGamesDownloadedRowsAndButtons()
    {
        using (Game g = new Game("en", Server.Stock))
        {
            // The first launch downloads moregame.json and fetches the icon that is not yet on
            // disk into the data folder.
            Assert.Contains("--download moregame.json completed!", g.Log);
            Assert.Contains("icon_102.png not exist local", g.Log);
            Assert.True(File.Exists(Path.Combine(g.Data, "icon_102.png")));
            g.Do("tap MoreGameBtn");
            string s = g.Show();
            // Rows are matched by the text Show renders: each field on its own indented line after
            // the cell number.
            Assert.Contains("Number: 2\n  Title: Number Link\n  SubTitle: Link the equal numbers\n  EnterButtonText: Enter", s);
            Assert.Contains("Number: 3\n  Title: Block Drop", s);
            // The second cell's icon texture is expected to have width 1 once the downloaded image
            // is applied.
            Assert.Equal(1, ((AppItemCell)AppItemManager.instance.cells[1]).icon.width);
            // Tapping a cell's EnterButton, addressed by its instance path, logs the package of
            // that row.
            Assert.Contains("--on clicked com.example.numberlink", g.Do("tap MoreGameCellInstance_2/EnterButton"));
            Assert.Contains("OpenURL http://www.studio.example/", g.Do("tap WebsiteBtn"));
            g.Do("tap CloseBtn");
            Assert.DoesNotContain("MoreGamePanel", g.Show());
        }
    }

    [Fact]
    public void MoreGames_FromCacheWithoutServer()
    {
        Game g = new Game("en", Server.Stock);
        try
        {
            // Relaunch without a server leaves no download to make. The list and icon are read
            // from the files the first launch saved.
            g = g.Relaunch();
            Assert.DoesNotContain("--download", g.Log);
            Assert.Contains("icon_102.png exist local", g.Log);
            g.Do("tap MoreGameBtn");
            Assert.Contains("Title: Number Link", g.Show());
            Assert.Equal(1, ((AppItemCell)AppItemManager.instance.cells[1]).icon.width);
        }
        finally
        {
            g.Dispose();
        }
    }

    [Fact]
    public void SocialLeaderboardShareRateLinks()
    {
        using (Game g = new Game())
        {
            // The first launch reported 0 to each board.
            Assert.Contains("--show leaderboard\nSocial.ShowLeaderboardUI\n  leaderboard_mode_1: 0\n", g.Do("tap LeaderboardBtn"));
            Assert.Contains("Social.ShowAchievementsUI", g.Do("tap AchievementBtn"));
            Assert.Contains("[share] My Share: ", g.Do("tap ShareBtn"));
            Assert.Contains("Simple and fun number game", g.Log);
            Assert.Contains("OpenURL https://play.google.com/", g.Do("tap RateBtn"));
            Assert.Contains("OpenURL http://studio.example", g.Do("tap MoreGameLinkBtn"));
        }
    }

    [Fact]
    public void AnalyticsEvents()
    {
        using (Game g = new Game())
        {
            Assert.Contains("[analytics] init ", g.Log);
            // Two RightBtn taps move the mode choice so that PlayBtn enters mode 03. The
            // entry-count event then reports 1, since this is the first entry.
            g.Do("tap RightBtn", "tap RightBtn");
            string log = g.Do("tap PlayBtn");
            Assert.Contains("[analytics] event xx-EntryMode 03\n", log);
            Assert.Contains("[analytics] event xx-EntryTimes_Mode03 1\n", log);
            Assert.Contains("[analytics] event PlayTimes_AddThree MainStart\n", log);
            Assert.Contains("[analytics] closed", log);
        }
    }

    [Fact]
    public void StringDecryptorRejectsPartsThatAreNotBytes()
    {
        using (Game g = new Game())
        {
            // The part 300 is too large for a byte and gives OverflowException; "a" is not a
            // number and gives FormatException. Execute reports each as "error: " followed by the
            // exception type.
            Assert.StartsWith("error: OverflowException", g.P.Execute("call StringDecryptor.DecryptString \"1,300\" true"));
            Assert.StartsWith("error: FormatException", g.P.Execute("call StringDecryptor.DecryptString \"1,a\" false"));
        }
    }

    [Fact]
    public void PaidPurchase_RemovesAds_UntilTheResetToggle()
    {
        Game g = new Game();
        // The product id is taken from the failing purchase's log line, "purchase <id>:", so that
        // exactly that product can be marked paid.
        string product = Regex.Match(g.Do("tap RemoveAdBtn"), @"purchase (\S+):").Groups[1].Value;
        try
        {
            Billing.SetPaid(product);
            Assert.Contains("[ads] ads removed", g.Do("tap RemoveAdBtn"));
            string s = g.Show();
            Assert.DoesNotContain("RemoveAdBtn", s);
            Assert.DoesNotContain("LoadingOverlay", s);
            Assert.Contains("banner skipped: ads removed", g.Do("tap BannerBtn"));

            // Ad removal survives the relaunch. Even after 90 seconds no ad break or interstitial
            // appears at game end.
            g = g.Relaunch();
            Assert.DoesNotContain("RemoveAdBtn", g.Show());
            g.Do("wait 90", "tap PlayBtn");
            EndTests.PlayPlusOneToEnd(g);
            Assert.DoesNotContain("AdBreak", g.Show());
            Assert.DoesNotContain("[ads] inter shown", g.Log);

            // Tapping ResetAD from Home turns removal off again: the banner shows, the button
            // returns and ad_removed goes back to 0.
            g.Do("tap HomeBtn");
            Assert.Contains("[ads] banner shown", g.Do("tap ResetAD"));
            Assert.Contains("RemoveAdBtn", g.Show());
            Assert.Equal(0, PlayerPrefs.GetInt("ad_removed"));
        }
        finally
        {
            // The product is reset to unpaid so that later tests start from an unpaid purchase.
            Billing.SetPaid(product, false);
            g.Dispose();
        }
    }

    [Fact]
    public void LogToggle_FetchesTestAdConfig_WhenAdTestIsOn()
    {
        // The AdTest value is changed from "0" to "1". The first ResetAD then fetches the test
        // distribution at 50 and shows the build text; the second ResetAD hides it again.
        using (Game g = new Game("en", Server.With("configitem", t => t.Replace("\"AdTest\", \"conValue\": \"0\"", "\"AdTest\", \"conValue\": \"1\""))))
        {
            Assert.Contains("[ads] distribution lantara-test: 50", g.Do("tap ResetAD"));
            string s = g.Show();
            Assert.Contains("PopTipText: success", s);
            Assert.Contains("BuildText: Build ", s);
            Assert.Contains("lantara-test", File.ReadAllText(Path.Combine(g.Data, "playerprefs.json")));
            g.Do("tap ResetAD");
            Assert.DoesNotContain("BuildText", g.Show());
        }
    }

    [Fact]
    public void NoFill_NoReviveOfferNoInterstitialNoBanner()
    {
        // This run starts with no server and the third argument set to true. Every ad request then
        // reports no fill, so there is no revival offer, the End scene is still reached, and the
        // play count becomes 1.
        using (Game g = new Game("en", null, true))
        {
            Assert.Contains("banner not shown: no fill", g.Do("tap BannerBtn"));
            Assert.Contains("video not shown LantaraVideo: no fill", g.Do("tap VideoBtn"));
            g.Do("wait 90", "tap PlayBtn");
            string log = EndTests.PlayPlusOneToEnd(g);
            Assert.DoesNotContain("RevivalPanel", log);
            Assert.Contains("[ads] inter: no fill", log);
            Assert.Contains("scene: End", g.Show());
            Assert.DoesNotContain("AdBreak", g.Show());
            Assert.Equal(1, PlayerPrefs.GetInt("Model1PlayCount"));
        }
    }
}
