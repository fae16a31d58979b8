/*
 * Puzzle levels are loaded through the player's commands and checked against the grid that
 * GameManager.Matrix holds. The tests cover both play styles: exchange, which swaps dragged
 * pieces, and slide, which taps a piece beside the empty cell. They also cover the clear and its
 * hand-off to the guess panel, the timer, bonus records and achievements. Pieces flattens the
 * matrix and skips the empty cell, and Home compares a piece's current cell with its original one.
 * Middle turns a piece's position into coordinates for drag and tap commands, and SolveByDragging
 * keeps dragging until every piece is home.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using PaperRockScissors;
using TMPro;
using UnityEngine;
using Xunit;

public class PuzzleTests : GameTest
{
    protected static GameManager Game => Find<GameManager>("GameManager");

    /// <summary>
    /// In slide mode the empty cell is null in the matrix, so a 4x4 level yields 15 pieces here.
    /// </summary>
    static Piece[] Pieces => Game.Matrix.Cast<Piece>().Where(p => p != null).ToArray();

    static bool Home(Piece p) => p.CurrentI == p.OriginalI && p.CurrentJ == p.OriginalJ;

    /// <summary>The middle of a piece, where a tap or a drag takes it.</summary>
    static string Middle(Piece p) =>
        FormattableString.Invariant($"{p.GameObject.transform.position.x + 50} {p.GameObject.transform.position.y - 50}");

    /// <summary>
    /// Transform.Find also reaches inactive children, which lets tests read TimeResult while it is
    /// hidden.
    /// </summary>
    static GameObject ProgressPart(string path) => Game.Progress.transform.Find(path).gameObject;

    /// <summary>Drags pieces home one by one until the puzzle clears (the frame of the clear).</summary>
    void SolveByDragging()
    {
        // Pieces is read again after every drag, because each drag exchanges two pieces and
        // changes which one is first out of place. Each drag ends with the moved piece in its home
        // cell, and the wait lets that frame run.
        for (Piece moved = Pieces.FirstOrDefault(p => !Home(p)); moved != null; moved = Pieces.FirstOrDefault(p => !Home(p)))
            Run("drag " + Middle(moved) + " " + Middle(Game.Matrix[moved.OriginalI, moved.OriginalJ]), "wait 0.03");
    }

    [Theory]
    [InlineData("level-3", Mode.Normal, 4, 4)]
    [InlineData("level-6", Mode.Normal, 4, 5)]
    [InlineData("level-10", Mode.Normal, 5, 7)]
    [InlineData("level-12", Mode.Normal, 8, 10)]
    [InlineData("level-14", Mode.Normal, 4, 5)]
    [InlineData("level-13", Mode.Hard, 8, 10)]
    public void EachLevelBandAndModeHasItsGrid(string level, Mode mode, int columns, int rows)
    {
        // The grid is chosen when the level loads, so the mode has to be set before load.
        GameManager.GameMode = mode;
        Run("load Game " + level);
        Assert.Equal(new[] { columns, rows }, new[] { Game.Matrix.GetLength(0), Game.Matrix.GetLength(1) });
        Assert.Equal(columns * rows, Pieces.Length);
    }

    [Fact]
    public void LevelsSetUpTheirPiecesFrameMusicAndBackgrounds()
    {
        Run("load Game level-1");
        Assert.Equal(16, Pieces.Length);
        Assert.Contains(Pieces, p => !Home(p));
        // Pieces that start out of place are drawn at 0.8 alpha.
        Assert.All(Pieces.Where(p => !Home(p)), p => Assert.Equal(0.8f, p.GameObject.GetComponent<SpriteRenderer>().color.a, 3));
        Assert.Contains("music: bgmA", Player.Show());
        Assert.NotNull(Shown("bg1"));
        Assert.Null(Shown("bg2"));
        Assert.Null(Shown("Progress"));

        // The bonus level shows the progress panel, moves the frame to x -240 and shrinks it, and
        // switches to the bonus music and the second background.
        Run("load Game level-13");
        Assert.NotNull(Shown("Progress"));
        Assert.Equal(-240, Game.PuzzleFrame.transform.position.x);
        Assert.True(Game.PuzzleFrame.transform.localScale.x < 10);
        Assert.Contains("music: bgmBonus", Player.Show());
        Assert.Null(Shown("bg1"));
        Assert.NotNull(Shown("bg2"));

        Run("load Game level-14");
        Assert.NotNull(Shown("lantern"));
        Assert.Contains("music: bgmNewYear", Player.Show());
    }

    [Fact]
    public void ExchangeModePlaysToTheGuessGame()
    {
        Run("load Game level-1");
        Piece moved = Pieces.First(p => !Home(p));
        Piece target = Game.Matrix[moved.OriginalI, moved.OriginalJ];
        Vector3 targetWas = target.GameObject.transform.position;
        Run("drag " + Middle(moved) + " " + Middle(target), "wait 0.03");

        Assert.Same(moved, Game.Matrix[moved.OriginalI, moved.OriginalJ]);
        // An exchange moves whoever held the home cell away to the moved piece's old place.
        Assert.NotEqual(targetWas, target.GameObject.transform.position);
        Assert.True(moved.GameObject.GetComponent<SpriteRenderer>().color.a >= 1);
        // A piece put home turns opaque and loses its collider.
        Assert.Null(moved.GameObject.GetComponent<BoxCollider2D>());
        Run("wait 0.3");
        Assert.True(ProgressPart("bar").GetComponent<UnityEngine.UI.Image>().fillAmount > 0);

        Piece other = Pieces.First(p => p != moved);
        // Without a collider, the home piece does not take this drag, so it stays where it is.
        Run("drag " + Middle(moved) + " " + Middle(other), "wait 0.03");
        Assert.Same(moved, Game.Matrix[moved.OriginalI, moved.OriginalJ]);

        SolveByDragging();
        Assert.NotNull(Shown("ClearSign"));
        string time = ProgressPart("Timer").GetComponent<TextMeshProUGUI>().text;
        Run("wait 1");
        // The timer stops at the clear, so a second later it still reads the same.
        Assert.Equal(time, ProgressPart("Timer").GetComponent<TextMeshProUGUI>().text);
        Assert.NotNull(Shown("GuessPanel"));
        Assert.Contains("scale=0.5x0.5", Shown("GuessImg"));
        Assert.DoesNotContain("Puzzle/piece-", Player.Show());
    }

    [Fact]
    public void DroppedOutsideTheBoardAPieceGoesBack()
    {
        Run("load Game level-1");
        Piece moved = Pieces.First(p => !Home(p));
        Vector3 was = moved.GameObject.transform.position;
        // 700 0 lies off the board, so the piece returns to its cell and position.
        Run("drag " + Middle(moved) + " 700 0", "wait 0.03");
        Assert.Equal(was, moved.GameObject.transform.position);
        Assert.Same(moved, Game.Matrix[moved.CurrentI, moved.CurrentJ]);
    }

    /// <summary>
    /// Returns the first empty cell in order of i then j. It throws when there is none, which is
    /// the case in exchange mode.
    /// </summary>
    static (int, int) Gap()
    {
        for (int i = 0; i < Game.Matrix.GetLength(0); i++)
            for (int j = 0; j < Game.Matrix.GetLength(1); j++)
                if (Game.Matrix[i, j] == null) return (i, j);
        throw new InvalidOperationException("no gap");
    }

    [Fact]
    public void SlideModeMovesATappedNeighbourIntoTheGapAndEnds()
    {
        // The slide argument selects slide mode, which clears isMethodA and leaves one cell empty.
        Run("load Game level-1 slide");
        Assert.False(Game.isMethodA);
        Assert.Equal(15, Pieces.Length);
        (int gi, int gj) = Gap();
        // Takes the cell above the gap along i, or the one below when the gap is in row 0, so the
        // neighbour always exists.
        int ni = gi > 0 ? gi - 1 : gi + 1;
        Piece neighbour = Game.Matrix[ni, gj];
        Run("tap " + Middle(neighbour), "wait 0.03");
        Assert.Same(neighbour, Game.Matrix[gi, gj]);
        Assert.Null(Game.Matrix[ni, gj]);

        Run("key T", "wait 1");
        Assert.NotNull(Shown("GuessPanel"));
        Assert.Contains(" 3", Achievements);
    }

    [Fact]
    public void EverySlideShuffleCanBeSolved()
    {
        for (int seed = 0; seed < 8; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Run("load Game level-1 slide");
            // A slide exchanges the gap with a neighbour, flipping the order's parity and moving the
            // gap one cell, so only an order whose parity matches the gap's distance from home solves.
            int columns = Game.Matrix.GetLength(1), cells = Game.Matrix.Length;
            // Each cell gets its piece's home index, row times columns plus column, with -1
            // marking the empty cell.
            int[] home = Game.Matrix.Cast<Piece>().Select(p => p == null ? -1 : p.OriginalI * columns + p.OriginalJ).ToArray();
            int gap = Array.IndexOf(home, -1);
            // The empty cell takes the one home index that no piece holds.
            home[gap] = Enumerable.Range(0, cells).Except(home).Single();
            // The count starts at the gap's row and column distance from its home. Example: a gap
            // in the last cell whose home is the first cell of a 4x4 starts at 3 + 3 = 6.
            int changes = Math.Abs(gap / columns - home[gap] / columns) + Math.Abs(gap % columns - home[gap] % columns);
            // Each swap puts one index into its place, so the swaps counted have the permutation's
            // parity. A single exchanged pair with the gap at home adds 1, which makes the total
            // odd and unsolvable.
            for (int cell = 0; cell < cells; cell++)
                for (int to = home[cell]; to != cell; to = home[cell], changes++)
                    (home[cell], home[to]) = (home[to], to);
            Assert.True(changes % 2 == 0, "seed " + seed);
        }
    }

    [Fact]
    public void APieceWithNoGapBesideItStays()
    {
        Run("load Game level-1 slide");
        (int gi, int gj) = Gap();
        // A distance above 1 means the piece shares no edge with the gap, and diagonal neighbours
        // count as far.
        Piece far = Pieces.First(p => Math.Abs(p.CurrentI - gi) + Math.Abs(p.CurrentJ - gj) > 1);
        int i = far.CurrentI, j = far.CurrentJ;
        Run("tap " + Middle(far), "wait 0.03");
        Assert.Same(far, Game.Matrix[i, j]);
        Assert.Equal((gi, gj), Gap());
    }

    [Fact]
    public void KeyTSolvesAsAnAutoRunWithNoTimeOrHardAchievement()
    {
        GameManager.GameMode = Mode.Hard;
        Run("load Game level-13", "key T", "wait 0.03");
        // One frame after the key, every piece is home.
        Assert.All(Pieces, p => Assert.True(Home(p)));
        Run("wait 1");
        Assert.NotNull(Shown("GuessPanel"));
        Assert.False(ProgressPart("TimeResult").activeSelf);
        // An automatic solve records no time, leaves HardTime at 0 and grants 94 but not 98.
        Assert.Equal(0, PlayerPrefs.GetFloat("HardTime"));
        string achievements = Achievements;
        Assert.Contains(" 94 ", achievements);
        Assert.DoesNotContain(" 98 ", achievements);
    }

    [Fact]
    public void TheTimerRunsWhilePlayingAndStandsStillWhilePaused()
    {
        Run("load Game level-1", "wait 2");
        TextMeshProUGUI timer = ProgressPart("Timer").GetComponent<TextMeshProUGUI>();
        // The timer counts only unpaused time: 2 seconds, then 3 seconds paused, then 1 more
        // second shows 0:03.
        Assert.Equal("0:02", timer.text);
        Run("click Pause", "wait 3");
        Assert.Equal("0:02", timer.text);
        Run("click Pause", "wait 1");
        Assert.Equal("0:03", timer.text);
    }

    [Fact]
    public void ABonusClearShowsAndSavesANewRecord()
    {
        // Waiting 2 seconds first makes the cleared time at least 0:02, which the pattern below
        // allows up to 0:09.
        Run("load Game level-13", "wait 2");
        SolveByDragging();
        GameObject result = ProgressPart("TimeResult");
        Assert.True(result.activeSelf);
        Assert.Matches(@"^0:0[2-9]$", result.GetComponent<TextMeshProUGUI>().text);
        Assert.True(ProgressPart("TimeResult/New").activeSelf);
        Assert.InRange(PlayerPrefs.GetFloat("NormalTime"), 2, 10);
    }

    [Fact]
    public void ASlowerBonusTimeKeepsTheRecord()
    {
        // A record of 1 second is faster than any run that waits 2 seconds, so it must stay.
        PlayerPrefs.SetFloat("NewYearNormal", 1);
        Run("load Game level-14", "wait 2");
        SolveByDragging();
        Assert.True(ProgressPart("TimeResult").activeSelf);
        Assert.False(ProgressPart("TimeResult/New").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetFloat("NewYearNormal"));
    }

    [Fact]
    public void PuzzleAchievementsReachSteamAndTheLocalSave()
    {
        Run("load Game level-1");
        // Loading level 1 grants achievement 2, and solving it grants 3. The local file then marks
        // just those two.
        Assert.EndsWith("achievements: 2\n", Player.Show());
        Run("key T", "wait 0.1");
        Assert.EndsWith("achievements: 2 3\n", Player.Show());
        Assert.Equal(new[] { 2, 3 }, SavedAchievements());
    }

    [Fact]
    public void PieceRightListenersAreCalledOnEveryPlayingFrame()
    {
        Run("load Game level-1");
        int calls = 0;
        // The listener counts only PieceRight events. Over a quarter second, 16 are expected,
        // which is also level 1's piece count.
        Game.registerPieceRightFunc(info => calls += info.EN == EventInfo.EventName.PieceRight ? 1 : 0);
        Run("wait 0.25");
        Assert.Equal(16, calls);
    }
}
