// The End screen and the way to it: a Plus One game played to its end.
using UnityEngine;
using UnityStandIn;
using Xunit;

public class EndTests
{
    // From the Plus One screen: the given taps, then five lives lost on the top-left tile (it
    // only grows, nothing joins it), the revive declined when offered, on to the End screen.
    // Returns what the game printed on the way, then the screen when the lives ran out.
    public static string PlayPlusOneToEnd(Game g, params string[] taps)
    {
        // The log length is noted first, so the returned text holds only what this playthrough
        // printed.
        int from = g.Log.Length;
        // The tutorial panel covers the board on a first entry, so it is closed before any tap.
        if (g.Show().Contains("TeachPanel"))
        {
            g.Do("tap TeachCloseBtn");
        }
        foreach (string tap in taps)
        {
            // A 2-second wait comes before each tap, so the previous merge and its falling tiles
            // finish before the next input.
            g.Do("wait 2", tap);
        }
        // The final wait gives the revive offer time to appear after the fifth life is lost.
        g.Do("wait 2", "tap 0,0", "tap 0,0", "tap 0,0", "tap 0,0", "tap 0,0", "wait 2");
        // The screen is captured here, while the board and revive panel are still up; the End
        // scene replaces them afterwards.
        string atZero = g.Show();
        if (atZero.Contains("RevivalPanel"))
        {
            g.Do("tap NotWatchBtn");
        }
        // Steps at most 600 frames, so a game that never reaches End stops the loop; the caller's
        // assertions then fail instead of the test hanging.
        for (int i = 0; i < 600 && Engine.ActiveScene != "End"; i++)
        {
            Engine.Step();
        }
        g.Do("wait 0.5");
        return g.Log.Substring(from) + atZero;
    }

    [Fact]
    public void ResultNewMarkRatePromptAgainAndHome()
    {
        using (Game g = new Game())
        {
            g.Do("tap PlayBtn");
            // The single tap on 3,1 is the only scoring move, so the score, best and the printed
            // line all read 6.
            Assert.Contains("xx-Score_Mode01 6", PlayPlusOneToEnd(g, "tap 3,1"));
            string s = g.Show();
            Assert.Contains("scene: End", s);
            Assert.Contains("ScoreTxt: 6", s);
            Assert.Contains("BestTxt: 6", s);
            Assert.Contains("MaxNumTxt: 7", s);
            Assert.Contains("CountTxt: 1", s);
            Assert.Contains("New[new]", s);
            Assert.Contains("OpenURL https://", g.Do("tap RateBtn"));
            // Rating sets ShowComment to 1, and the comment panel is not offered again afterwards.
            Assert.Equal(1, PlayerPrefs.GetInt("ShowComment"));
            Assert.DoesNotContain("CommentPanel", g.Show());

            // Again re-enters Plus One, and both the mode's play count and Count go from 1 to 2.
            Assert.Contains("PlayTimes_PlusOne EndPressAgain", g.Do("tap AgainBtn"));
            Assert.Equal("Model1", Engine.ActiveScene);
            Assert.Equal(2, PlayerPrefs.GetInt("Model1PlayCount"));
            Assert.Equal(2, PlayerPrefs.GetInt("Count"));

            // A second game with no scoring taps ends at 0. The best stays 6 and no New mark is
            // shown, since 0 is not a record.
            PlayPlusOneToEnd(g);
            s = g.Show();
            Assert.Contains("ScoreTxt: 0", s);
            Assert.Contains("BestTxt: 6", s);
            Assert.Contains("CountTxt: 2", s);
            Assert.DoesNotContain("New[", s);
            g.Do("tap NotNowBtn");
            // Declining with NotNow resets Count to 0.
            Assert.Equal(0, PlayerPrefs.GetInt("Count"));
            Assert.DoesNotContain("CommentPanel", g.Show());

            g.Do("tap HomeBtn");
            s = g.Show();
            Assert.Contains("scene: Start", s);
            Assert.Contains("ModeTxt: Plus One", s);
            Assert.Contains("MaxScoreTxt: 6", s);
            Assert.Contains("MaxNumberTxt: " + PlayerPrefs.GetInt("Model1MaxNum"), s);
            Assert.Contains("CompleteTxt: 2", s);
            // The menu shows each mode's own best: Match Two has none (0), and going back left
            // shows Plus One's 6 again.
            g.Do("tap RightBtn");
            Assert.Contains("MaxScoreTxt: 0", g.Show());
            g.Do("tap LeftBtn");
            Assert.Contains("MaxScoreTxt: 6", g.Show());
        }
    }

    [Fact]
    public void Chinese_EndScreen()
    {
        using (Game g = new Game("zh"))
        {
            g.Do("tap PlayBtn");
            PlayPlusOneToEnd(g);
            string s = g.Show();
            Assert.Contains("OverTxt: 游戏结束", s);
            Assert.Contains("BestLanguageTxt: 最佳", s);
            Assert.Contains("AgainTxt: 重试", s);
            Assert.Contains("MaxCh: 最大数字", s);
            Assert.Contains("CountCn: 游戏局数", s);
            Assert.Contains("CommentChTxt", s);
            // Only the Chinese label variants are shown; the English ones must be absent from the
            // screen.
            Assert.DoesNotContain("MaxEn", s);
            Assert.DoesNotContain("CommentEnTxt", s);
        }
    }
}
