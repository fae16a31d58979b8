/*
 * Level 1 is solved with the T key to reach the rock-paper-scissors guess panel, and rounds are
 * then played through the player's click and wait commands. Each test checks what show prints,
 * what the log holds and what is saved. Every test starts from the base class's fresh launch and
 * calls OpenGuess first. Play and a wait of about three seconds then alternate, because a round's
 * result stays on screen until that time has passed and the next round opens only then.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuessTests : GameTest
{
    /// <summary>
    /// The order is the game's hand numbering: 0 scissors, 1 rock, 2 paper. So hand (h+1)%3 beats
    /// hand h, as the table in the rules test confirms.
    /// </summary>
    static readonly string[] Buttons = { "btn_scissors", "btn_rock", "btn_paper" };

    static GameManager Game => Find<GameManager>("GameManager");

    /// <summary>Level 1 solved with the T key, up to the guess panel.</summary>
    void OpenGuess() => Run("load Game level-1", "key T", "wait 1");

    /// <summary>Plays the hand that gives the outcome: her hand is the next random draw, so the
    /// random numbers are seeded and the draw is seen beforehand.</summary>
    void Play(string outcome)
    {
        // Drawing once and then reseeding with the same value makes the game's own draw on the
        // click repeat this one, so her hand is known before choosing mine.
        UnityEngine.Random.InitState(3);
        int hers = UnityEngine.Random.Range(0, 3);
        UnityEngine.Random.InitState(3);
        // Example: if hers is 2 (paper), WIN picks (2+1)%3 = 0 (scissors), LOSE picks (2+2)%3 = 1
        // (rock), and anything else picks 2 for a draw.
        int mine = outcome == "WIN" ? (hers + 1) % 3 : outcome == "LOSE" ? (hers + 2) % 3 : hers;
        Run("click " + Buttons[mine]);
    }

    static string Figure => Shown("GuessImg/figure");

    [Fact]
    public void ARoundShowsBothHandsAndTheResultThenTheNextRoundOpens()
    {
        OpenGuess();
        Play("WIN");
        Assert.Single(Player.Show().Split('\n'), l => l.StartsWith("Myhand/"));
        Assert.Single(Player.Show().Split('\n'), l => l.StartsWith("Herhand/"));
        Assert.NotNull(Shown("GuessResult/WIN"));
        Assert.Contains("Playing sound roundWin", Log);
        Assert.EndsWith("state=Idle Shake", Shown("Main Camera"));
        // The camera shake lasts under 0.6 seconds.
        Run("wait 0.6");
        Assert.EndsWith("state=Idle Idle", Shown("Main Camera"));

        // Together with the 0.6 above, this makes 3 seconds after the click, when the round clears
        // and the figure moves to its next sprite.
        Run("wait 2.4");
        Assert.Null(Shown("GuessResult/WIN"));
        Assert.DoesNotContain("Myhand/", Player.Show());
        Assert.Contains(" Enter", Shown("GuessPanel"));
        Assert.Contains("sprite=level-1-2", Figure);
    }

    [Fact]
    public void RockBeatsScissorsPaperBeatsRockScissorsBeatPaper()
    {
        OpenGuess();
        // CheckWinner is non-public and is reached by reflection. Its returned value is compared
        // through ToString, so the table holds its names.
        var checkWinner = typeof(GameManager).GetMethod("CheckWinner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        string[,] table =
        {
            // hers: scissors, rock, paper; mine by row in the same order
            { "Draw", "Lose", "Win" },
            { "Win", "Draw", "Lose" },
            { "Lose", "Win", "Draw" },
        };
        // All nine pairs are checked, with the first index as my hand and the second as hers.
        for (int mine = 0; mine < 3; mine++)
            for (int hers = 0; hers < 3; hers++)
                Assert.Equal(table[mine, hers], checkWinner.Invoke(Game, new object[] { mine, hers }).ToString());
    }

    [Fact]
    public void TheSecondWinEndsTheGuessAndSavesTheLevel()
    {
        OpenGuess();
        Play("WIN");
        Run("wait 3");
        // A loss between the wins does not undo the first win, and it does not bring up the next
        // button.
        Play("LOSE");
        Run("wait 3");
        Assert.Null(Shown("NextButton"));
        Play("WIN");
        // The extra frame after the three seconds lets the level be saved to PlayerPrefs and
        // level.txt before the asserts.
        Run("wait 3", "wait 0.03");
        Assert.Contains("sprite=level-1-3", Figure);
        Assert.Equal(1, Constants.CurrentLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        Assert.Equal("1", File.ReadAllText(Path.Combine(DataPath, "level.txt")));
        Assert.NotNull(Shown("NextButton"));
        Assert.NotNull(Shown("ReguessBtn"));
        Assert.Null(Shown("GuessPanel"));
    }

    [Fact]
    public void ReguessPlaysAgainAndNextStageLoadsTheNextLevel()
    {
        OpenGuess();
        Play("WIN");
        Run("wait 3");
        Play("WIN");
        // 3.1 rather than 3 lets the guess finish. After Reguess, the image is at half scale by
        // 0.5 seconds and back on its first sprite by 1 second.
        Run("wait 3.1", "click ReguessBtn", "wait 0.5");
        Assert.Contains("scale=0.5x0.5", Shown("GuessImg"));
        Run("wait 0.5");
        Assert.Contains("sprite=level-1-1", Figure);
        Assert.NotNull(Shown("GuessPanel"));
        Assert.Null(Shown("NextButton"));

        Play("WIN");
        Run("wait 3");
        Play("WIN");
        // Next stage loads level-2, whose 16 pieces are shown, and logs achievement 8 to Steam.
        Run("wait 3.1", "click NextButton");
        Assert.Equal("level-2", GameManager.LevelName);
        Assert.Equal(16, PiecesShown);
        Assert.Contains("Steam achievement 8", Log);
    }

    [Fact]
    public void GuessAchievementsReachSteamAndTheLocalSave()
    {
        OpenGuess();
        Play("WIN");
        Run("wait 0.1");
        // Achievements pads every number with spaces, so " 4 " cannot match 14 or 40.
        Assert.Contains(" 4 ", Achievements);
        Run("wait 3");
        Play("WIN");
        Run("wait 0.1");
        Assert.Contains(" 5 ", Achievements);
        Run("wait 3.1");
        // Once the guess ends, the line holds 2 through 7, and the local file marks the same six
        // as reached.
        Assert.EndsWith(" 2 3 4 5 6 7 ", Achievements);
        Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, SavedAchievements());
    }
}
