// The six modes, crazy time, tools, small behaviours, key A and the bundle loader, then each
// mode's rules: merge and failed move, save and restore, game over and the end screen, target
// scores, tool counts.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class ModeTests
{
    // ---- kit: enter a mode, write a saved board, read the board

    // From the menu: the arrows to the mode (1 Plus One .. 6 2N), Play, the tutorial closed.
    static void Play(Game g, int mode)
    {
        for (int i = 1; i < mode; i++)
        {
            g.Do("tap RightBtn");
        }
        g.Do("tap PlayBtn");
        if (g.Show().Contains("TeachPanel"))
        {
            g.Do("tap TeachCloseBtn");
        }
        g.Do("wait 1.5");
    }

    // A board file as ChessSaveStorage.SaveBoard writes it (cell x,y at x * 5 + y, "" when empty),
    // plus PlayerPrefs pairs (key, value, ...) such as the mode's saved flag.
    static void Save(Game g, string file, string[] rows, params object[] prefs)
    {
        string[][] cells = rows.Select(r => r.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        string items = "";
        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                string v = cells[y][x] == "." ? "" : cells[y][x];
                items += (items.Length > 0 ? "," : "") + "{\"ChessNumber\":\"" + v + "\",\"chessSpriteNum\":0}";
            }
        }
        File.WriteAllText(Path.Combine(g.Data, file), "{\"Items\":[" + items + "]}");
        for (int i = 0; i < prefs.Length; i += 2)
        {
            PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
        }
    }

    // The board of the screen, top row first, cells single-spaced ("." for empty).
    static string[] Board(Game g)
    {
        string[] lines = g.Show().Split('\n');
        int at = Array.FindIndex(lines, l => l.StartsWith("board "));
        Assert.True(at >= 0, "no board on screen");
        return lines.Skip(at + 1).Take(5).Select(l => string.Join(" ", l.Split(' ', StringSplitOptions.RemoveEmptyEntries))).ToArray();
    }

    static string Text(Game g, string name)
    {
        string line = g.Show().Split('\n').FirstOrDefault(l => l.StartsWith("  " + name + ": "));
        return line == null ? null : line.Substring(name.Length + 4);
    }

    // Boards used below: row 0 (top) first, cells x = 0..4 left to right.
    // Plus One: a 2-2-1 column at x = 0 and at x = 4, the rest distinct numbers that never link.
    const string P1 = "40 20 21 22 23/41 24 25 26 27/2 28 29 30 2/2 32 33 34 2/1 36 37 38 1";
    // Match Two: 4 and 4 at the top left, 4 and 2 below them.
    const string M2 = "4 4 1 2 8/2 8 16 32 64/1 2 1 2 1/64 32 16 8 4/4 8 2 1 2";
    // Add Three: 1 and 2 (a three) at x = 0, two 3s at x = 1, two 2s at x = 2.
    const string A3 = "1 3 2 . ./. . 2 . ./. 3 . . ./2 . . . ./. . . . .";
    // Merge Seven: two 1s at the top left, two 2s at the bottom left.
    const string S7 = "1 1 . . ./. . . . ./. . . . ./. . . . ./2 2 . . .";
    // Make Ten: 3 + 3 + 4 along the top row.
    const string T10 = "3 3 4 1 2/5 6 7 8 9/1 1 1 1 1/2 2 2 2 2/9 9 9 9 9";
    // 2N: three 4s along the top row, a 2 under the first.
    const string N2 = "4 4 4 2 8/2 8 16 32 64/8 2 8 2 8/64 32 16 8 4/4 8 2 16 2";

    static readonly string[] Files = { null, "panel1.json", "panel2.json", "panel3.json", "panel7.json", "panel10.json", "panel2N.json" };
    static readonly string[] Flags = { null, "SaveModel1Panel", "SaveModel2Panel", "SaveModel3Panel", "ModeSevenInit", "ModeTenInit", "ModeTwonInit" };

    // A fresh install whose mode has that saved board (and prefs), entered from the menu.
    static Game Start(int mode, string board, params object[] prefs)
    {
        Game g = new Game();
        Save(g, Files[mode], board.Split('/'), prefs.Concat(new object[] { Flags[mode], 1 }).ToArray());
        Play(g, mode);
        return g;
    }

    // ---- one test per job

    [Fact]
    public void PlusOne_TutorialThenTapRaisesAndMergesThree()
    {
        using (Game g = new Game())
        {
            Save(g, "panel1.json", P1.Split('/'), "SaveModel1Panel", 1, "Model1Health", 5);
            g.Do("tap PlayBtn");
            Assert.Contains("TeachOnePic[jc1_1En]", g.Show());
            string tap = g.Do("tap TeachCloseBtn", "tap 0,4", "wait 1");
            // The "+6" flies to the score label's world point (780 pixels above the canvas centre).
            Assert.Contains(",target (0.0, 7.8, 0.0)", tap);
            // 1 rose to 2 and linked the two 2s above: 2 x 3 tiles = 6, the tile became 3, the
            // column fell and two new tiles came from above.
            string[] b = Board(g);
            Assert.Equal("20 21 22 23", b[0].Substring(b[0].IndexOf(' ') + 1));
            Assert.StartsWith("40 ", b[2]);
            Assert.StartsWith("41 ", b[3]);
            Assert.StartsWith("3 ", b[4]);
            Assert.Equal("6", Text(g, "ScoreTxt"));
            Assert.Equal(6, PlayerPrefs.GetInt("Model1Score"));
            Assert.Equal(6, PlayerPrefs.GetInt("Model1BestScore"));
        }
    }

    [Fact]
    public void MatchTwo_DragOntoEqualNeighbourDoublesIt()
    {
        using (Game g = Start(2, M2))
        {
            string next = Text(g, "NextNumberTxt");
            g.Do("drag 0,0 1,0", "wait 1");
            // The 4 moved onto the other 4 (8, scored 8); the column took the previewed number.
            Assert.Equal(next + " 8 1 2 8", Board(g)[0]);
            Assert.Equal("8", Text(g, "ScoreTxt"));
            Assert.Contains("NextNumberImage[", g.Show());
        }
    }

    [Fact]
    public void AddThree_SwipeUpAddsOneAndTwoAndEqualTiles()
    {
        using (Game g = Start(3, A3))
        {
            string next = Text(g, "NextNumberTxt");
            g.Do("drag 2,2 2,1", "wait 1");
            string[] b = Board(g);
            // 1 + 2 = 3 (no score), 3 + 3 = 6 (scores 6), 2 and 2 stay apart.
            Assert.StartsWith("3 6 2 ", b[0]);
            Assert.StartsWith(". . 2 ", b[1]);
            Assert.Equal("6", Text(g, "ScoreTxt"));
            // The previewed tile came in on one empty cell.
            string[] cells = string.Join(" ", b).Split(' ');
            Assert.Equal(new[] { next }, cells.Where((c, i) => c != "." && i != 0 && i != 1 && i != 2 && i != 7));
        }
    }

    [Fact]
    public void MergeSeven_PlacedBlockMergesThreeIntoNextNumber()
    {
        using (Game g = Start(4, S7))
        {
            int v = int.Parse(Regex.Match(g.Show(), @"waiting: (\d+)\n").Groups[1].Value);
            // The block lands 2 units above the finger; cells (2,0) and (2,4) sit at y 1.97 / -4.99.
            g.Do(v == 1 ? "drag NewChessOne @0.02,-0.03" : "drag NewChessOne @0.02,-6.99", "wait 1");
            string[] b = Board(g);
            Assert.Equal(v == 1 ? ". . 2 . ." : ". . 3 . .", v == 1 ? b[0] : b[4]);
            Assert.Equal((3 * v).ToString(), Text(g, "ScoreTxt"));
        }
    }

    [Fact]
    public void MakeTen_ChainSummingTenBecomesTen()
    {
        using (Game g = Start(5, T10))
        {
            Assert.Equal("Make Ten", Text(g, "ModeEnTxt"));
            g.Do("drag 0,0 1,0 2,0", "wait 1");
            string[] b = Board(g);
            Assert.EndsWith(" 10 1 2", b[0]);
            Assert.DoesNotContain("-", b[0]);
            Assert.Equal("10", Text(g, "ScoreTxt"));
            Assert.Equal(10, PlayerPrefs.GetInt("ModeTenScore"));
        }
    }

    [Fact]
    public void TwoN_ChainOfEqualNumbersMerges()
    {
        using (Game g = Start(6, N2))
        {
            Assert.Equal("2N", Text(g, "ModeEnTxt"));
            g.Do("drag 0,0 1,0 2,0", "wait 1");
            // 4 x 3 = 12, down to a power of two: 8.
            string[] b = Board(g);
            Assert.EndsWith(" 8 2 8", b[0]);
            Assert.DoesNotContain(".", b[0]);
            Assert.Equal("8", Text(g, "ScoreTxt"));
        }
    }

    [Fact]
    public void CrazyTime_StartsAtTargetDoublesScoreThenEnds()
    {
        // Plus One's target is 900; the round already holds 895.
        using (Game g = Start(1, P1, "Model1Health", 5, "CrazyTimeMode_1_RoundScore", 895))
        {
            g.Do("tap 0,4", "wait 1");
            string s = g.Show();
            Assert.Contains("CrazyTimePanel", s);
            Assert.Equal("30", Text(g, "CrazyTimeTxt"));
            Assert.Contains("Confetti(Clone)", s);
            Assert.Equal(1, PlayerPrefs.GetInt("CrazyTimeMode_1_RoundNum"));
            Assert.Equal(0, PlayerPrefs.GetInt("CrazyTimeMode_1_RoundScore"));

            // 2 x 3 tiles, doubled.
            g.Do("tap 4,4", "wait 1");
            Assert.Equal("18", Text(g, "ScoreTxt"));
            s = g.Show();
            Assert.Contains("Music(crazybgm)", s);
            Assert.Contains("CrazyTimeTxt: 2", s);
            // Decor sprites rise in the effects layer.
            Assert.DoesNotContain("children 0", g.Do("info crazyParticle"));

            g.Do("wait 29.5");
            s = g.Show();
            Assert.DoesNotContain("CrazyTimePanel", s);
            Assert.Contains("Music(bgm)", s);
            Assert.Contains("Progress0=#ADBFC2", s);
            Assert.Contains("children 0", g.Do("wait 5", "info crazyParticle"));
        }
    }

    [Fact]
    public void Tools_ScissorsRemoveATileAndCountDown()
    {
        using (Game g = Start(1, P1, "Model1Health", 5, "Model1PutoffCount", 2))
        {
            Assert.Contains("ScciorBtn  FreashBtn(off)", g.Show());
            Assert.Equal("3", Text(g, "TotalScciorTxt"));
            g.Do("tap ScciorBtn", "tap 1,1", "wait 1");
            // The 24 is gone: the 20 above fell into its place.
            Assert.StartsWith("41 20 ", Board(g)[1]);
            Assert.Equal("2", Text(g, "TotalScciorTxt"));
            Assert.Equal(1, PlayerPrefs.GetInt("Model1PutoffCount"));
            Assert.Equal(5, PlayerPrefs.GetInt("Model1Health"));

            // The second use spends this game's scissors: the button goes off with one left in stock.
            g.Do("tap ScciorBtn", "tap 2,1", "wait 1");
            Assert.Contains("ScciorBtn(off)", g.Show());
            Assert.Equal("1", Text(g, "TotalScciorTxt"));
        }
    }

    [Fact]
    public void PlusOne_FailPuffIsPooledAndScorePopFlies()
    {
        using (Game g = Start(1, P1, "Model1Health", 5))
        {
            g.Do("tap 1,1");
            Assert.StartsWith("FailPuff active", g.Do("info FailPuff"));
            g.Do("wait 1.5");
            Assert.StartsWith("FailPuff inactive", g.Do("info FailPuff"));
            g.Do("tap 2,1", "wait 1.5", "tap 0,4");
            // Three pooled effects were made when the scene woke; none was added since.
            Assert.Contains("children 3", g.Do("info particlePool"));
            Assert.Contains("ScorePop(Clone)", g.Show());
            g.Do("wait 2");
            Assert.DoesNotContain("ScorePop(Clone)", g.Show());
        }
    }

    [Fact]
    public void RoleCarouselSnapsToTheNearestRole()
    {
        using (Game g = new Game())
        {
            // Roles sit 1220 apart; the one settled in the middle is at x 0 (to a pixel).
            Func<string, float> x = n => float.Parse(g.Do("info " + n).Split("local (")[1].Split(',')[0]);
            g.Do("uidrag RoleScroll -700", "wait 1");
            Assert.InRange(x("Role2"), -1, 1);
            // A nudge under a seventh of the step snaps back.
            g.Do("uidrag RoleScroll 5", "wait 1");
            Assert.InRange(x("Role2"), -1, 1);
            g.Do("uidrag RoleScroll 700", "wait 1");
            Assert.InRange(x("Role1"), -1, 1);
        }
    }

    [Fact]
    public void KeyASavesScreenshots_BundleLoadsPrefab()
    {
        using (Game g = Start(4, S7))
        {
            g.Do("key A", "key A");
            Assert.True(File.Exists(Path.Combine(g.Data, "0.PNG")));
            Assert.True(File.Exists(Path.Combine(g.Data, "1.PNG")));
            // The bundle loads again on a second call.
            for (int i = 0; i < 2; i++)
            {
                string r = g.Do("call ChessBoardUtil.LoadPrefabFromBundle newchess chessPrefab");
                Assert.Contains("--asset load not null", r);
                Assert.Contains("= chessPrefab", r);
            }
        }
    }

    // ---- rules

    [Fact]
    public void PlusOne_FailedTapCostsALife_ChainedMergeGivesOneBackAndRoundGainIsCapped()
    {
        // Two 7s wait above the 2-2-1 column, next to a third 7.
        string board = "7 20 21 22 23/7 24 25 26 27/2 7 29 30 31/2 32 33 34 35/1 36 37 38 39";
        using (Game g = Start(1, board, "Model1Health", 5))
        {
            g.Do("tap 1,0");
            Assert.Equal("21", Board(g)[0].Split(' ')[1]);
            Assert.Equal(4, PlayerPrefs.GetInt("Model1Health"));
            Assert.Contains("Health3=#8CC74A  Health4=#ADBFC2", g.Show());
            // The 2s merge (6); the 7s fall next to the third 7 and merge in turn (21, of which
            // the round counts at most 15), giving the life back.
            g.Do("tap 0,4", "wait 2");
            Assert.StartsWith("8 ", Board(g)[3]);
            Assert.Equal("27", Text(g, "ScoreTxt"));
            Assert.Equal(21, PlayerPrefs.GetInt("CrazyTimeMode_1_RoundScore"));
            Assert.Equal(5, PlayerPrefs.GetInt("Model1Health"));
            Assert.Contains("Health4=#8CC74A", g.Show());
        }
    }

    [Fact]
    public void PlusOne_LastLife_ReviveOnceThenGameOverToEnd()
    {
        using (Game g = Start(1, P1, "Model1Health", 1))
        {
            g.Do("tap 1,1");
            Assert.Contains("RevivalPanel", g.Show());
            g.Do("tap WatchVideoBtn");
            Assert.Equal(5, PlayerPrefs.GetInt("Model1Health"));
            Assert.DoesNotContain("RevivalPanel", g.Show());

            // The revive is used up: losing all lives again ends the game at once.
            for (int i = 0; i < 5; i++)
            {
                g.Do("tap 2,1", "wait 0.5");
            }
            Assert.DoesNotContain("RevivalPanel", g.Show());
            g.Do("wait 3");
            Assert.Equal("End", Engine.ActiveScene);
            Assert.Equal("41", Text(g, "MaxNumTxt"));
        }
    }

    [Fact]
    public void PlusOne_ReviveVideoClosedBeforeItsEnd_EndsTheGame()
    {
        using (Game g = new Game(skipVideo: true))
        {
            Save(g, "panel1.json", P1.Split('/'), "SaveModel1Panel", 1, "Model1Health", 1);
            Play(g, 1);
            g.Do("tap 1,1");
            Assert.Contains("closed before its end", g.Do("tap WatchVideoBtn"));
            Assert.DoesNotContain("RevivalPanel", g.Show());
            Assert.Equal(0, PlayerPrefs.GetInt("Model1Health"));
            g.Do("wait 3");
            Assert.Equal("End", Engine.ActiveScene);
        }
    }

    [Theory]
    [InlineData(1, P1, "tap 0,4")]
    [InlineData(2, M2, "drag 0,0 1,0")]
    [InlineData(3, A3, "drag 2,2 2,1")]
    [InlineData(4, S7, "drag NewChessOne @0.02,-0.03")]
    [InlineData(5, T10, "drag 0,0 1,0 2,0")]
    [InlineData(6, N2, "drag 0,0 1,0 2,0")]
    public void SaveAndRestore_LeaveAndComeBack_SameBoardAndScore(int mode, string board, string move)
    {
        Game g = Start(mode, board, "Model1Health", 4);
        try
        {
            g.Do(move, "wait 2");
            string[] before = Board(g);
            string score = Text(g, "ScoreTxt");
            // The round's progress towards crazy time: the first colour lit.
            string progress = string.Join(" ", Regex.Matches(g.Show(), "Progress\\d=#\\w+"));
            Assert.StartsWith("Progress0=#F29E78 Progress1=#ADBFC2", progress);
            Assert.NotEqual("0", score);
            g = g.Relaunch();
            g.Do("tap PlayBtn", "wait 1");
            Assert.Equal(before, Board(g));
            Assert.Equal(score, Text(g, "ScoreTxt"));
            Assert.Equal(progress, string.Join(" ", Regex.Matches(g.Show(), "Progress\\d=#\\w+")));
            if (mode == 1)
            {
                Assert.Equal(4, PlayerPrefs.GetInt("Model1Health"));
                // The restored piece keeps the prefab's one Chess.
                Assert.Single(GameObject.Find("0,0").GetComponentsInChildren<Chess>());
            }
        }
        finally
        {
            g.Dispose();
        }
    }

    [Theory]
    [InlineData(2, M2, "drag 0,0 0,1")]
    [InlineData(3, "2 . . . ./2 . . . ./. . . . ./. . . . ./. . . . .", "drag 2,2 2,1")]
    [InlineData(4, S7, "drag NewChessOne @-3.46,-0.03")]
    [InlineData(5, T10, "drag 0,0 1,0")]
    [InlineData(6, N2, "drag 0,0 0,1")]
    public void FailedMove_LeavesBoardAndScore(int mode, string board, string move)
    {
        using (Game g = Start(mode, board))
        {
            g.Do(move, "wait 1");
            Assert.Equal(board.Split('/'), Board(g));
            Assert.Equal("0", Text(g, "ScoreTxt"));
        }
    }

    // A second swipe while the first one's tiles still fly is not taken.
    [Fact]
    public void AddThree_SwipeDuringTheMoveIsIgnored()
    {
        using (Game g = Start(3, ". . . . 1/. 3 . 3 ./. . . . ./. . . . ./. . . . ."))
        {
            g.P.Settle = 0f;
            g.Do("drag 2,2 2,1", "drag 2,2 2,3", "wait 1");
            string[] top = Board(g)[0].Split(' ');
            Assert.Equal(new[] { "3", "3", "1" }, new[] { top[1], top[3], top[4] });
        }
    }

    // Tiles pack towards the side the finger moves to.
    [Fact]
    public void AddThree_SwipeLeftPacksTilesToTheLeft()
    {
        using (Game g = Start(3, ". . . . 1/. 3 . 3 ./. . . . ./. . . . ./. . . . ."))
        {
            g.Do("drag 4,1 0,1", "wait 1");
            string[] b = Board(g);
            Assert.StartsWith("1 ", b[0]);
            Assert.StartsWith("6 ", b[1]);
        }
    }

    // After the move no merge is left: the End screen shows the score, best, max number and the
    // New mark for a record (not below an earlier best).
    [Theory]
    [InlineData(2, "64 64 1 2 1/32 64 4 8 4/1 2 1 2 1/4 8 4 8 4/1 2 1 2 1", "drag 0,0 1,0", "Model2Score", 0, 128, 128, "128")]
    [InlineData(3, "12 24 48 96 192/48 96 192 12 24/192 12 24 48 96/24 48 96 192 12/. 192 12 24 48", "drag 2,1 2,2", "Model3Score", 30, 30, 30, "192")]
    [InlineData(4, "3 4 3 4 3/4 3 4 3 4/3 4 . 4 3/4 3 4 3 4/3 4 3 4 3", "drag NewChessOne @0.02,-3.51", "ModeSevenScore", 50, 50, 80, "4")]
    [InlineData(5, "20 20 12 13 14/15 16 17 18 19/21 22 23 24 25/26 27 28 29 30/31 32 33 34 35", "drag 0,0 1,0", "ModeTenScore", 0, 40, 40, "40")]
    [InlineData(6, "16 16 12 13 14/15 17 18 19 20/21 22 23 24 25/26 27 28 29 30/31 33 34 35 36", "drag 0,0 1,0", "ModeTwonScore", 0, 32, 32, "36")]
    public void GameOver_EndShowsResultAndNewMarkOnRecord(int mode, string board, string move, string scoreKey, int before, int score, int best, string max)
    {
        string bestKey = new[] { "", "", "Model2BestScore", "Model3BestScore", "ModeSevenBest", "ModeTenBest", "ModeTwonBest" }[mode];
        using (Game g = Start(mode, board, scoreKey, before, bestKey, best == score ? 0 : best))
        {
            g.Do(move, "wait 4");
            Assert.Equal("End", Engine.ActiveScene);
            Assert.Equal(score.ToString(), Text(g, "ScoreTxt"));
            Assert.Equal(best.ToString(), Text(g, "BestTxt"));
            Assert.Equal(max, Text(g, "MaxNumTxt"));
            Assert.Equal(best == score, g.Show().Contains("New[new]"));
        }
    }

    [Fact]
    public void Tools_RefreshUsesACount_FreeToolsOfferAfterTheTimer()
    {
        using (Game g = Start(2, M2, "Model2FreashCount", 2, "VideoTimeAboutFreash", 0))
        {
            g.Do("tap FreashBtn");
            Assert.Equal(1, PlayerPrefs.GetInt("Model2FreashCount"));
            Assert.Equal("2", Text(g, "TotalFreashTxt"));
            // The free tools were taken long ago: the offer shows; its video adds one of each.
            Assert.Contains("FreePanel", g.Show());
            g.Do("tap FreeToolsBtn");
            Assert.Equal("3", Text(g, "TotalFreashTxt"));
            Assert.Equal("4", Text(g, "TotalScciorTxt"));
            Assert.Equal("05:00", Text(g, "FreeTimeTxt"));
            Assert.DoesNotContain("FreePanel", g.Show());
        }
    }

    [Fact]
    public void Tools_IdleTenSecondsShakesTheToolTip()
    {
        using (Game g = Start(1, P1, "Model1Health", 5, "Model1PutoffCount", 2))
        {
            g.Do("tap @0,-20", "wait 9");
            Assert.StartsWith("ShakeTip inactive", g.Do("info ShakeTip"));
            g.Do("wait 2");
            Assert.StartsWith("ShakeTip active", g.Do("info ShakeTip"));
            g.Do("tap @0,-20");
            Assert.StartsWith("ShakeTip inactive", g.Do("info ShakeTip"));
        }
    }

    [Fact]
    public void MergeSeven_VideoDealsANewBlock_PairRotatesOnTapAndLandsOnTwoCells()
    {
        using (Game g = Start(4, S7))
        {
            // The stand-in's video is watched to the end: a new block is dealt each time.
            g.Do("tap NextOneBtn", "tap NextOneBtn");
            Assert.Matches(@"waiting: \d+ \d+\n", g.Show());
            Assert.Contains("local (-0.8, 0, 0)", g.Do("info CubeA"));
            // A tap turns the pair a quarter: the left half goes on top.
            g.Do("tap NewChessTwo");
            Assert.Contains("local (0, 0.8, 0)", g.Do("info CubeA"));
            // Held far enough, it follows the finger (2 units above) onto two empty cells.
            g.Do("drag NewChessTwo @0.02,-2.64 @0.02,-2.64 @0.02,-2.64", "wait 1");
            string[] b = Board(g);
            Assert.Equal(". . 1 . .", b[1]);
            Assert.Equal(". . 2 . .", b[2]);
        }
    }

    // 7 x 3 plus the cleared 5, 2, 1 and 6 around the merge; in crazy time each part once doubled.
    [Theory]
    [InlineData(false, "35")]
    [InlineData(true, "70")]
    public void MergeSeven_ThreeSevensClearTheirSurroundingsForTheirSum_TheClearedBoardIsSaved(bool crazy, string score)
    {
        Game g = Start(4, "7 7 . 5 4/3 2 1 6 ./. . . . ./. . . . ./. . . . .");
        try
        {
            // The new-block video until a single 7 is dealt (blocks go up to the board's largest).
            for (int i = 0; i < 20 && !g.Do("info NewChessOne").Contains("active pos (0, -6.45, 0) local (0, 0, 0) scale (1, 1, 1) children 1 sprite y #FFFFFF label '7'"); i++)
            {
                g.Do("tap NextOneBtn");
            }
            if (crazy)
            {
                GameProgress.GetInstance().CrazyTimeElapsed = 30f;
            }
            g.Do("drag NewChessOne @0.02,-0.03");
            Assert.Contains("GoodImg[clear]", g.Show());
            // The pop-up sits on the tile the sevens merged on (world 0.02, 1.97), in canvas pixels.
            Assert.Contains("active pos (0.02, 1.97, 0) local (2, 197, 0)", g.Do("info Good"));
            g.Do("wait 1");
            string[] cleared = { ". . . . 4", "3 . . . .", ". . . . .", ". . . . .", ". . . . ." };
            Assert.Equal(cleared, Board(g));
            Assert.Equal(score, Text(g, "ScoreTxt"));
            g = g.Relaunch();
            g.Do("tap PlayBtn", "wait 1");
            Assert.Equal(cleared, Board(g));
        }
        finally
        {
            g.Dispose();
        }
    }

    // The round is one point short of the mode's target (rates 1): the first move starts crazy
    // time, the second scores double.
    [Theory]
    [InlineData(2, "4 4 8 2 8/2 8 16 32 64/1 2 1 2 1/64 32 16 8 4/4 8 2 1 2", "drag 0,0 1,0", "drag 1,0 2,0", 3799, "40")]
    [InlineData(3, ". 3 . . ./. . . . ./. 3 . . ./. 6 . . ./. . . . .", "drag 2,2 2,1", "drag 2,2 2,1", 1499, "30")]
    [InlineData(5, T10, "drag 0,0 1,0 2,0", "drag 0,2 1,2 1,3 2,3 3,3 4,3", 1099, "30")]
    [InlineData(6, "4 4 4 2 8/2 8 16 32 64/8 2 8 2 8/64 32 16 8 4/4 8 2 16 16", "drag 0,0 1,0 2,0", "drag 3,4 4,4", 1299, "72")]
    public void CrazyTime_DoublesTheScoreOfEachMode(int mode, string board, string first, string second, int round, string score)
    {
        using (Game g = Start(mode, board, "CrazyTimeMode_" + mode + "_RoundScore", round))
        {
            g.Do(first, "wait 1");
            Assert.Contains("CrazyTimePanel", g.Show());
            g.Do(second, "wait 1");
            Assert.Equal(score, Text(g, "ScoreTxt"));
        }
    }

    [Theory]
    [InlineData(2, M2, "Model2PutoffCount", "2,1", 1, "2 8 1 32 64")]
    [InlineData(3, "1 3 2 . ./. . 2 . ./. 3 . . ./2 . . . ./1 1 . . .", "Model3PutoffCount", "1,0", 0, "1 . 2 . .")]
    [InlineData(4, "1 1 3 4 5/. . . . ./. . . . ./. . . . ./2 2 . . .", "ModeSevenSccior", "2,0", 0, "1 1 . 4 5")]
    [InlineData(5, T10, "ModeTenSccior", "2,1", 1, "5 6 4 8 9")]
    // The top tile's neighbours below ten are 8s and 9s: the new tile is 10 - 8.
    [InlineData(5, "1 8 9 8 1/9 9 5 9 9/1 1 1 1 1/2 2 2 2 2/9 9 9 9 9", "ModeTenSccior", "2,1", 0, "1 8 2 8 1")]
    [InlineData(6, N2, "ModeTwonSccior", "2,1", 1, "2 8 4 32 64")]
    public void Scissors_RemoveTheTappedTileAndCountDown(int mode, string board, string countKey, string cell, int row, string after)
    {
        using (Game g = Start(mode, board, countKey, 2))
        {
            Assert.DoesNotContain("ScciorBtn(off)", g.Show());
            g.Do("tap ScciorBtn", "tap " + cell, "wait 1");
            Assert.Equal(after, Board(g)[row]);
            Assert.Equal("2", Text(g, "TotalScciorTxt"));
            Assert.Equal(1, PlayerPrefs.GetInt(countKey));
        }
    }

    // A scissors tap between two tiles finds none: the scissors stay selected and the board live.
    [Theory]
    [InlineData(2, M2, "Model2PutoffCount")]
    [InlineData(6, N2, "ModeTwonSccior")]
    public void Scissors_TapBetweenTilesKeepsThemSelected(int mode, string board, string countKey)
    {
        using (Game g = Start(mode, board, countKey, 2))
        {
            g.Do("tap ScciorBtn", "tap @-3.15,2.2", "wait 1");
            Assert.Equal(board.Split('/'), Board(g));
            g.Do("tap 2,1", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt(countKey));
        }
    }

    // With the stock used up a scissors press is refused and the button goes off, though the
    // board and this game's count would allow it.
    [Fact]
    public void Tools_NoStock_PressRefusedAndButtonOff()
    {
        using (Game g = Start(3, A3, "Model3PutoffCount", 2, "TotalPut", 0))
        {
            Assert.DoesNotContain("ScciorBtn(off)", g.Show());
            g.Do("tap ScciorBtn", "tap 1,0", "wait 1");
            Assert.Contains("ScciorBtn(off)", g.Show());
            Assert.Equal(A3.Split('/'), Board(g));
        }
    }

    [Fact]
    public void AddThree_RestartStartsANewGame()
    {
        using (Game g = Start(3, A3, "Model3Score", 42, "Model3PutoffCount", 1, "CrazyTimeMode_3_RoundScore", 500))
        {
            Assert.Equal("42", Text(g, "ScoreTxt"));
            g.Do("tap RestartBtn", "wait 1");
            Assert.Equal("0", Text(g, "ScoreTxt"));
            Assert.NotEqual(A3.Split('/'), Board(g));
            Assert.Equal(2, PlayerPrefs.GetInt("Model3PutoffCount"));
            Assert.Equal(0, PlayerPrefs.GetInt("CrazyTimeMode_3_RoundScore"));
        }
    }

    // A new best is reported to the mode's leaderboard when it is reached; the menu shows it.
    [Fact]
    public void NewBest_ReachesTheModesLeaderboard()
    {
        using (Game g = Start(2, "64 64 1 2 1/32 64 4 8 4/1 2 1 2 1/4 8 4 8 4/1 2 1 2 1"))
        {
            Assert.Contains("--report score", g.Do("drag 0,0 1,0"));
            g.Do("wait 4", "tap HomeBtn");
            Assert.Contains("leaderboard_mode_2: 128", g.Do("tap LeaderboardBtn"));
        }
    }

    [Fact]
    public void MatchTwo_BigMergeShowsItsPraiseTier()
    {
        using (Game g = Start(2, "512 512 1 2 8/2 8 16 32 64/1 2 1 2 1/64 32 16 8 4/4 8 2 1 2"))
        {
            // 1024 to 2047 is the second tier.
            g.Do("drag 0,0 1,0");
            Assert.Contains("GoodImg[cool]", g.Show());
            Assert.Equal("1024", Text(g, "ScoreTxt"));
        }
    }

    [Fact]
    public void PlusOne_ReviveOfferCountsDownThenTheGameEnds()
    {
        using (Game g = Start(1, P1, "Model1Health", 1))
        {
            g.Do("tap 1,1", "wait 2");
            Assert.Equal("3", Text(g, "RevivalTimeTxt"));
            Assert.DoesNotContain("RestartBtn", g.Show());
            g.Do("wait 6");
            Assert.Equal("End", Engine.ActiveScene);
        }
    }

    [Fact]
    public void AddThree_ToolsStayOffBelowSixTiles()
    {
        string five = ". 3 2 . ./. . 2 . ./. 3 . . ./2 . . . ./. . . . .";
        using (Game g = Start(3, five, "Model3PutoffCount", 2, "Model3FreashCount", 2))
        {
            Assert.Contains("ScciorBtn(off)  FreashBtn(off)", g.Show());
            g.Do("tap ScciorBtn", "tap 1,0", "wait 1");
            Assert.Equal(five.Split('/'), Board(g));
        }
    }

    [Fact]
    public void MergeSeven_NoVideo_TipRisesAndFades()
    {
        using (Game g = new Game(noFill: true))
        {
            Save(g, "panel7.json", S7.Split('/'), "ModeSevenInit", 1);
            Play(g, 4);
            g.Do("tap NextOneBtn");
            Assert.Equal("No resources", Text(g, "PopTipTxt"));
            Assert.Matches("text 'No resources' size \\d+ color #FFFFFF[0-9A-F]{2}", g.Do("info PopTipTxt"));
            // It rises 3 units in 2 s, easing in: 1.85 after 1.5 s.
            g.Do("wait 1");
            Assert.Contains("pos (0, 1.85, 0)", g.Do("info PopTipTxt"));
            g.Do("wait 1");
            Assert.Null(Text(g, "PopTipTxt"));
        }
    }

    [Fact]
    public void AddThree_EachTileMergesOncePerSwipe()
    {
        using (Game g = Start(3, "3 6 . . ./3 6 . . ./3 6 . . ./. 6 . . ./. . . . ."))
        {
            g.Do("drag 2,2 2,1", "wait 1");
            string[] b = Board(g);
            Assert.StartsWith("6 12 ", b[0]);
            Assert.StartsWith("3 12 ", b[1]);
            Assert.Equal("30", Text(g, "ScoreTxt"));
        }
    }

    // After a merge a touch between tiles selects nothing: the 20 that fell onto the merged
    // chain's first cell does not join the new 10.
    [Fact]
    public void MakeTen_TouchBetweenTilesAfterAMerge_MergesNothing()
    {
        using (Game g = Start(5, "20 12 13 14 15/3 7 16 17 18/1 9 19 21 22/23 24 25 26 27/28 29 30 31 32"))
        {
            g.Do("drag 0,1 1,1", "wait 2", "tap @-3.15,2.2", "wait 2");
            Assert.Equal("10", Text(g, "ScoreTxt"));
            Assert.StartsWith("20 10 ", Board(g)[1]);
        }
    }

    // The 3s around the 1 add up to ten only as a branching group, not as a chain: no hint.
    [Fact]
    public void MakeTen_NoChainToTen_NoHint()
    {
        using (Game g = Start(5, "11 12 13 14 15/16 3 17 3 18/19 20 1 21 22/23 24 25 3 26/27 28 29 30 31"))
        {
            g.Do("wait 11");
            Assert.Contains("scale (1, 1, 1)", g.Do("info 2,2"));
        }
    }

    [Fact]
    public void MakeTen_ChainStopsBeforePassingTen()
    {
        using (Game g = Start(5, T10))
        {
            // 3 + 3 + 6 would pass ten: the 6 is not taken and 3 + 3 + 4 still makes ten.
            g.Do("drag 0,0 1,0 1,1 2,0", "wait 1");
            Assert.Equal("10", Text(g, "ScoreTxt"));
            Assert.Equal("6", Board(g)[1].Split(' ')[1]);
        }
    }
}
