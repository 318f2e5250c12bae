// The menu and settings, and the menu's rules: the arrows at both ends, the Mode key
// restored on the next launch, the splash, the language.
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class MenuTests
{
    [Fact]
    public void FirstLaunchDefaults_ChooseModeAndPlay()
    {
        // There is no using block here because Relaunch replaces g; the finally block disposes
        // whichever Game is current at the end.
        Game g = new Game();
        try
        {
            string s = g.Show();
            Assert.Contains("ModeTxt: Plus One", s);
            Assert.Contains("PlayTxt: Play", s);
            Assert.Contains("ModeLabelEn: Mode", s);
            Assert.DoesNotContain("ModeLabelCh", s);
            // On the first mode the left arrow is off and the right one is live.
            Assert.Contains("LeftBtn(off)  RightBtn ", s);
            Assert.Contains("Icon1=#FFC208  Icon2=#999999", s);
            // A first launch stocks each of the three tools at 3.
            Assert.Equal(3, PlayerPrefs.GetInt("TotalFreash"));
            Assert.Equal(3, PlayerPrefs.GetInt("TotalPut"));
            Assert.Equal(3, PlayerPrefs.GetInt("TotalNextOne"));
            // Split gives one more piece than there are separators, so this counts six "--report
            // score" lines during launch.
            Assert.Equal(6, g.Log.Split("--report score").Length - 1);

            g.Do("tap RightBtn");
            s = g.Show();
            Assert.Contains("ModeTxt: Match Two", s);
            Assert.Contains("LeftBtn  RightBtn ", s);
            Assert.Contains("Icon1=#999999  Icon2=#FFC208", s);
            // Moving to Match Two writes the Mode key as 2.
            Assert.Equal(2, PlayerPrefs.GetInt("Mode"));

            g.Do("tap PlayBtn");
            Assert.Equal("Model2", Engine.ActiveScene);
            // Each mode's game counts under its own key and in Count.
            string[] counts = { "Model2PlayCount", "Model3PlayCount", "ModeSevenCount", "ModeTenCount", "ModeTwonCount" };
            // PlayerPrefs persist across Relaunch and the menu reopens on the saved mode. For
            // example, at i = 1 the relaunch opens on mode 2, RightBtn moves to mode 3, and Play
            // sets Model3PlayCount to 1 and Count to 2.
            for (int i = 0; i < counts.Length; i++)
            {
                if (i > 0)
                {
                    g = g.Relaunch();
                    g.Do("tap RightBtn", "tap PlayBtn");
                }
                Assert.Equal(1, PlayerPrefs.GetInt(counts[i]));
                Assert.Equal(i + 1, PlayerPrefs.GetInt("Count"));
            }
        }
        finally
        {
            g.Dispose();
        }
    }

    [Fact]
    public void SettingsSoundToggle_MusicFollowsAcrossLaunches()
    {
        Game g = new Game();
        try
        {
            g.Do("tap SettingBtn");
            string s = g.Show();
            Assert.Contains("scene: Setting", s);
            Assert.Contains("SoundLabelEn: Sound", s);
            Assert.Contains("SoundBtn[soundon]", s);
            Assert.Contains("Music(bgm)", s);

            // Turning sound off stops the background music at once and stores Sound as 0.
            g.Do("tap SoundBtn");
            s = g.Show();
            Assert.Contains("SoundBtn[soundoff]", s);
            Assert.DoesNotContain("Music(bgm)", s);
            Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
            g.Do("tap ReturnBtn");
            Assert.Contains("scene: Start", g.Show());

            // After a relaunch the stored 0 keeps the music off from the start; turning sound back
            // on restarts it.
            g = g.Relaunch();
            Assert.DoesNotContain("Music(bgm)", g.Show());
            g.Do("tap SettingBtn");
            Assert.Contains("SoundBtn[soundoff]", g.Show());
            g.Do("tap SoundBtn", "tap ReturnBtn");
            s = g.Show();
            Assert.Contains("scene: Start", s);
            Assert.Contains("Music(bgm)", s);
            Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
        }
        finally
        {
            g.Dispose();
        }
    }

    [Fact]
    public void Arrows_StopAtBothEnds_AndModeKeyIsRestoredOnRelaunch()
    {
        Game g = new Game();
        try
        {
            g.Do("tap LeftBtn");
            Assert.Contains("ModeTxt: Plus One", g.Show());
            // Pressing left on the first mode changes nothing and writes no Mode key.
            Assert.False(PlayerPrefs.HasKey("Mode"));

            string[] labels = { "Match Two", "Add Three", "Merge Seven", "Make Ten", "2N" };
            for (int i = 0; i < labels.Length; i++)
            {
                g.Do("tap RightBtn");
                Assert.Contains("ModeTxt: " + labels[i], g.Show());
            }
            // A sixth press on the last mode stays on 2N with the right arrow off, and Mode stays
            // 6.
            g.Do("tap RightBtn");
            string s = g.Show();
            Assert.Contains("ModeTxt: 2N", s);
            Assert.Contains("LeftBtn  RightBtn(off)", s);
            Assert.Contains("Icon5=#999999  Icon6=#FFC208", s);
            Assert.Equal(6, PlayerPrefs.GetInt("Mode"));

            // The relaunch restores mode 6 together with its arrow and icon states.
            g = g.Relaunch();
            s = g.Show();
            Assert.Contains("ModeTxt: 2N", s);
            Assert.Contains("LeftBtn  RightBtn(off)", s);
            Assert.Contains("Icon5=#999999  Icon6=#FFC208", s);

            g.Do("tap LeftBtn");
            s = g.Show();
            Assert.Contains("ModeTxt: Make Ten", s);
            Assert.Contains("LeftBtn  RightBtn ", s);
            Assert.Equal(5, PlayerPrefs.GetInt("Mode"));
        }
        finally
        {
            g.Dispose();
        }
    }

    [Fact]
    public void Splash_FadesOnFirstLaunchOnly()
    {
        using (Game g = new Game())
        {
            Assert.Contains("Lantara", g.Show());
            // The splash is gone after one second, and coming back from Settings does not show it
            // again.
            g.Do("wait 1");
            Assert.DoesNotContain("Lantara", g.Show());
            g.Do("tap SettingBtn", "tap ReturnBtn");
            Assert.DoesNotContain("Lantara", g.Show());
        }
    }

    [Fact]
    public void RelativeDataFolder_KeepsTheGameAndItsSaves()
    {
        // Each run moves the process into a new temporary folder, so the relative data folder "d1"
        // starts empty. The current directory is not restored afterwards.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("cwd").FullName);
        using (Game g = new Game(data: "d1"))
        {
            g.Do("tap PlayBtn");
            Assert.Equal("Model1", Engine.ActiveScene);
            Assert.True(File.Exists("playerprefs.json"));
        }
    }

    [Fact]
    public void Chinese_MenuMoreGamesShareBuyTipAndSettings()
    {
        // With Chinese and Server.Stock, the menu, the more-games panel, share text, failed
        // purchase tip and settings all use Chinese text.
        using (Game g = new Game("zh", Server.Stock))
        {
            string s = g.Show();
            Assert.Contains("ModeTxt: 加一", s);
            Assert.Contains("PlayTxt: 开始", s);
            Assert.Contains("ModeLabelCh: 模式", s);
            Assert.DoesNotContain("ModeLabelEn", s);
            Assert.Contains("RemoveAdBtnText: 去广告", s);
            g.Do("tap RightBtn");
            Assert.Contains("ModeTxt: 配二", g.Show());
            g.Do("tap MoreGameBtn");
            Assert.Contains("Title: 数字连线\n  SubTitle: 连起相同的数字\n  EnterButtonText: 进入", g.Show());
            g.Do("tap CloseBtn");

            Assert.Contains("简单有趣的数字游戏", g.Do("tap ShareBtn"));
            g.Do("tap RemoveAdBtn");
            Assert.Contains("PopTipText: 失败", g.Show());

            g.Do("tap SettingBtn");
            s = g.Show();
            Assert.Contains("SettingTitleCh: 设置", s);
            Assert.DoesNotContain("SettingTitleEn", s);
        }
    }
}
