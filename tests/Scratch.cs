using Xunit;
using UnityStandIn;
public class Scratch
{
    [Fact]
    public void Dump()
    {
        using (Game g = new Game())
        {
            string a = g.Do("wait 90", "call MoreGame.ShowBanner", "call Main.SkipPlayingScene", "call OneUIManager.CloseTeachPanel", "wait 2",
              "tap 0,0", "tap 0,0", "tap 0,0", "tap 0,0", "tap 0,0", "wait 2", "call OneUIManager.NotWatchVideoBtn");
            for (int i = 0; i < 600 && Engine.ActiveScene != "End"; i++) Engine.Step();
            a += g.Do("wait 0.5", "show", "wait 1", "show", "wait 1", "show", "call ResetAD.AdLogSwitch", "wait 1", "show");
            System.IO.File.WriteAllText("/tmp/scratch.txt", a);
        }
    }
}
