/*
 * Runs one level of a picture puzzle, then a rock-paper-scissors guessing phase, as a state
 * machine that Update advances once per frame. Awake reads the level number from the static
 * LevelName and picks music, backgrounds and bonus-level layout. Start loads the piece sprites
 * into the Matrix grid, and the Start state shuffles them. While Playing, either swap-on-release
 * input (isMethodA) or slide-into-the-gap input picks a move, the Animating state commits it
 * through Swap, and CheckForVictory counts pieces whose current cell equals their original one,
 * drives the progress display and ends the puzzle. Rounds then run from StartRound until two wins,
 * after which level progress is saved and achievements are requested for each state.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using Assets.Scripts;
using Hellmade.Sound;
using UnityEngine.UI;
using UnityEngine.Events;
using PaperRockScissors;

/// <summary>
/// Update's switch runs these states in order. Start shuffles once, Playing takes input, and
/// Animating commits one move and returns to Playing. EndPuzzle waits for the clear animation,
/// StartGuess sets up guessing for a single frame, Guessing runs the rounds, and End shows the
/// buttons each frame.
/// </summary>
public enum GameState
{
    Start,
    Playing,
    Animating,
    EndPuzzle,
    StartGuess,
    Guessing,
    End
}
/// <summary>
/// Start reads this to pick the hard sprite folder and the larger grid on levels 13 and up; the
/// best-time key and the timed achievements read it too.
/// </summary>
public enum Mode
{
    Normal,
    Hard
}
/// <summary>
/// Result of one round from the player's side, as CheckWinner returns it and ShowResult displays
/// it.
/// </summary>
enum GuessState
{
    Lose,
    Draw,
    Win
}
public class GameManager : MonoBehaviour
{
    public float AnimSpeed = 10f;
    /// <summary>
    /// World position the Animating state moves PieceToAnimate to. ExchangePiece or CheckPieceInput
    /// sets it just before switching to Animating.
    /// </summary>
    Vector3 screenPositionToAnimate;
    Piece PieceToAnimate;
    /// <summary>
    /// Cell (toAnimateI, toAnimateJ) is where PieceToAnimate ends up: the released piece's cell in
    /// exchange mode, or the gap in slide mode. CheckIfAnimationEnded hands it to Swap.
    /// </summary>
    int toAnimateI;
    int toAnimateJ;
    /// <summary>
    /// World rectangle covered by the grid, set once by InitiatePuzzle. GetScreenCoordinates lays
    /// cells out from its corners, and ExchangePiece ignores releases outside it.
    /// </summary>
    Rect GameArea;
    /// <summary>
    /// Grid of pieces indexed [i, j], where i steps down the screen and j steps right. A null entry
    /// is the slide-mode gap. Swap keeps each piece's CurrentI and CurrentJ equal to the cell that
    /// holds it.
    /// </summary>
    public Piece[,] Matrix;
    GameState gameState; 
    int frameSize = 10;
    /// <summary>
    /// One object per sprite loaded in Start. Before shuffling, index k belongs to cell (k /
    /// MaxRows, k % MaxRows), so with MaxRows 3 the object at index 5 starts in cell (1, 2).
    /// </summary>
    GameObject[] go;
    /// <summary>
    /// True picks the swap-on-release input of ExchangePiece, with every cell filled. False hides
    /// one piece and uses the slide input of CheckPieceInput.
    /// </summary>
    public bool isMethodA = false;
    /// <summary>
    /// Bounds of Matrix's first and second index, chosen by level and mode in Start.
    /// </summary>
    int MaxColumns;
    int MaxRows;
    public delegate void OnPieceRightCallback(EventInfo pieceInfo);
    /// <summary>
    /// pieceRight raises this on every CheckForVictory call that has a subscriber. SetProgress
    /// subscribes itself only when the right-piece count changes, and it unsubscribes when it runs.
    /// </summary>
    public event OnPieceRightCallback OnPRightListeners;
    int level;
    /// <summary>
    /// Must have the form "level-N", since Awake parses N after the dash. It is static, so
    /// NextStage can set the next level before reloading the scene.
    /// </summary>
    public static string LevelName = "level-13";
    /// <summary>
    /// Figure sprites for the guess phase; Figures[k] is shown after k round wins.
    /// </summary>
    Sprite[] Figures;
    Sprite bg;
    /// <summary>
    /// Round wins in the current guess session. It is static, so it would carry over a scene
    /// reload, and Awake sets it back to 0 for that reason. Two wins end the session.
    /// </summary>
    static int winTimes = 0;
    /// <summary>
    /// A won round in ShowResult sets this. NewRound clears it and then swaps in the next figure
    /// sprite.
    /// </summary>
    static bool isWin = false;
    GuessHand myChoice;
    /// <summary>
    /// Time.time when the last round started, or 0 when no round is waiting. Update moves on 3
    /// seconds after this time.
    /// </summary>
    static float lastTime = 0f;
    /// <summary>
    /// Right-piece count from the previous CheckForVictory call. A different new count triggers the
    /// progress update and the sound.
    /// </summary>
    int rightNumber = 0;
    /// <summary>
    /// Set when the T key snaps the puzzle together. It stops the time from being saved as a record
    /// and blocks the hard-mode timed achievements.
    /// </summary>
    bool isAuto;
    bool isPaused = false;
    /// <summary>
    /// Countdown in seconds to the next casual voice line. It starts at 0, so the first Update
    /// plays one at once.
    /// </summary>
    float voiceCreateTime = 0f;
    /// <summary>
    /// Seconds spent on the puzzle, added up by TimeControl while not paused. The best-time record
    /// and the timed achievements read it.
    /// </summary>
    float timeSpend = 0f;
    /// <summary>
    /// Rounds played in the current guess session. The End achievements read it, and ResetGuess
    /// clears it.
    /// </summary>
    int roundTimes = 0;
    /// <summary>
    /// World offset and frame-scale change used only on bonus levels. Awake sets them before Start
    /// and InitiatePuzzle read them.
    /// </summary>
    Vector2 bonusLevelOffset = Vector2.zero;
    Vector2 bonusDeltaScale = Vector2.zero;
    /// <summary>
    /// Progress stage reached so far, from 0 to progressStep. SetProgress acts only when the stage
    /// rises.
    /// </summary>
    int curStep = 0;
    int progressStep = 4;
    /// <summary>
    /// Static, so it keeps its value across scene loads, including the reload in NextStage.
    /// </summary>
    public static Mode GameMode = Mode.Normal;
    public Color fadeSceneColor = Color.white;
    public GameObject GuessPanel;
    public GameObject GuessImg;
    public GameObject ClearSign;
    public GameObject GuessResult;
    public GameObject Myhand, Herhand;
    public GameObject PuzzleFrame;
    public GameObject Progress;
    public GameObject lantern;
    public Button NextButton;
    public Button ReguessBtn;
    public AudioClip bgmA;
    public AudioClip bgmB;
    public AudioClip bgmBonus;
    public AudioClip bgmNewYear;
    public AudioClip bgmNewYearDLC;
    public AudioClip puzzleMove;
    public AudioClip puzzleClear;
    public AudioClip guessVoice;
    public AudioClip roundWin;
    public AudioClip roundLose;
    public AudioClip roundDraw;
    public AudioClip pieceRightAC;
    AudioClip[] casualVoices;
    AudioClip[] winVoices;
    AudioClip[] loseVoices;
    /// <summary>
    /// Reads the level from LevelName, then sets up music and backgrounds. Levels below 13 play
    /// bgmA and hide objects named bg2. Levels 13 and up are bonus levels: they show the progress
    /// panel, shrink the frame and hide objects named bg1. Level 13 also shifts the grid and shows
    /// one of two progress characters depending on the DLC flag. Level 14 plays its own music,
    /// hides both characters and shows the lantern.
    /// </summary>
    void Awake()
    {
        string[] m = LevelName.Split('-');
        // For "level-13", m is {"level", "13"} and level becomes 13, so the part after the first
        // dash must be a whole number.
        level = int.Parse(m[1]);
        
        if (level < 13)
        {
            EazySoundManager.PlayMusic(bgmA, 1f, true, false, Constants.BgmFadeTime, Constants.BgmFadeTime);

            GameObject[] backgrounds = GameObject.FindGameObjectsWithTag("Background");
            foreach (GameObject bg in backgrounds)
            {
                if (bg.name == "bg2")
                {
                    bg.SetActive(false);
                }
            }
        }
        else
        {
            // Every bonus level gets this frame shrink; InitiatePuzzle adds it to PuzzleFrame's
            // scale.
            bonusDeltaScale = new Vector2(-8f, -8f);
            Progress.SetActive(true);

            if (level == 13)
            {
                // Only level 13 shifts the grid, 240 units left and 20 up. Level 14 keeps a zero
                // offset, so its grid stays centred on the origin.
                bonusLevelOffset.x = -240f;
                bonusLevelOffset.y = 20f;

                EazySoundManager.PlayMusic(bgmBonus, 1f, true, false, Constants.BgmFadeTime, Constants.BgmFadeTime);
                
                // The main_girl object shows without the DLC and the L2Dkanban object with it.
                // SetProgress drives L2Dkanban's animator.
                Progress.transform.Find("main_girl").gameObject.SetActive(!MenuManager.DLC);
                if (MenuManager.DLC)
                    Progress.transform.Find("L2Dkanban").gameObject.SetActive(MenuManager.DLC);
            }
            else if (level == 14)
            {
                EazySoundManager.PlayMusic(bgmNewYear, 1f, true, false, Constants.BgmFadeTime, Constants.BgmFadeTime);

                Progress.transform.Find("main_girl").gameObject.SetActive(false);
                if (MenuManager.DLC)
                    Progress.transform.Find("L2Dkanban").gameObject.SetActive(false);

                lantern.SetActive(true);
            }

            GameObject[] backgrounds = GameObject.FindGameObjectsWithTag("Background");
            foreach (GameObject bg in backgrounds)
            {
                if (bg.name == "bg1")
                {
                    bg.SetActive(false);
                }
            }
        }
        winTimes = 0;
        gameState = GameState.Start;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Loads every asset the level needs and builds the grid. The pieces come from the folder
        // PuzzleImage/LevelName, with "-hard" added only in hard mode on levels 13 and up. The
        // guess art comes from single sprites named LevelName plus a suffix. The grid grows with
        // the level; bonus levels use the B size in normal mode and the D size in hard mode.
        // InitiatePuzzle runs last because it needs go, MaxColumns, MaxRows and Matrix.
        string tempSuffix = null;
        if (GameMode == Mode.Hard && level >= 13)
            tempSuffix = "-hard";
        Sprite[] levelSprites = Resources.LoadAll<Sprite>("PuzzleImage/" + LevelName + tempSuffix);
        // Sprite 0 becomes GuessImg's backdrop, and sprites 1 to GuessNumber become Figures 0 to
        // GuessNumber - 1.
        Sprite[] everyFigures = new Sprite[Constants.GuessNumber + 1];

        Figures = new Sprite[Constants.GuessNumber];
        // Voice lists per level. playRandomVoice, SetProgress and ShowResult each pick a random
        // clip from one of them.
        casualVoices = Resources.LoadAll<AudioClip>("Sounds/lv-" + level.ToString() + "/casual");
        winVoices = Resources.LoadAll<AudioClip>("Sounds/lv-" + level.ToString() + "/win");
        loseVoices = Resources.LoadAll<AudioClip>("Sounds/lv-" + level.ToString() + "/lose");
        for (int i = 0; i < Constants.GuessNumber + 1; i++)
        {
            everyFigures[i] = Resources.Load<Sprite>("PuzzleImage/" + LevelName + "-" + i);
            if (i == 0)
            {
                GuessImg.GetComponent<SpriteRenderer>().sprite = everyFigures[i];
            }
            else
                //只拿有图形的那些图
                Figures[i-1] = everyFigures[i];

        }
        // The guess figure starts on Figures[0], matching zero wins.
        GuessImg.transform.Find("figure").gameObject.GetComponent<SpriteRenderer>().sprite = Figures[0];
        GuessImg.transform.Find("figure/idle").gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/" + LevelName + "-idle");
        GuessImg.transform.Find("figure/win").gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/" + LevelName + "-win");
        GuessImg.transform.Find("figure/lose").gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/" + LevelName + "-lose");

        // One object per loaded sprite. InitiatePuzzle indexes go up to MaxColumns * MaxRows - 1,
        // so at least that many sprites are needed.
        go = new GameObject[levelSprites.Length];
        if (level < 4)
        {
            MaxColumns = Constants.MaxColumnsA;
            MaxRows = Constants.MaxRowsA;
        }
        else if (level < 7)
        {
            MaxColumns = Constants.MaxColumnsB;
            MaxRows = Constants.MaxRowsB;
        }
        else if (level < 11)
        {
            MaxColumns = Constants.MaxColumnsC;
            MaxRows = Constants.MaxRowsC;
        }
        else if (level < 13)
        {
            MaxColumns = Constants.MaxColumnsD;
            MaxRows = Constants.MaxRowsD;
        }
        else if (level >=13)
        {
            // Bonus levels size the grid by mode rather than by level.
            if (GameMode == Mode.Normal)
            {
                MaxColumns = Constants.MaxColumnsB;
                MaxRows = Constants.MaxRowsB;
            }
                
            else
            {
                MaxColumns = Constants.MaxColumnsD;
                MaxRows = Constants.MaxRowsD;
            }
            
        }

        for (int i = 0; i < levelSprites.Length; i++)
        {
            // Each object takes its sprite's name. The input code later splits that name on '-'
            // and reads parts 1 and 2 as the piece's original i and j, so those parts must be
            // whole numbers equal to the cell the object gets in InitiatePuzzle.
            go[i] = new GameObject(levelSprites[i].name);
            go[i].transform.SetParent(GameObject.Find("Puzzle").transform);
            SpriteRenderer sr = go[i].AddComponent<SpriteRenderer>();
            sr.sprite = levelSprites[i];
            // Pieces start 0.2 less opaque; CheckForVictory adds 0.2 to the alpha of pieces in
            // their solved cell.
            sr.color += new Color(0f, 0f, 0f, -0.2f);
        }

        // InitiatePuzzle fills the cells; CurrentI and CurrentJ are set later, by Shuffle's calls
        // to Swap.
        Matrix = new Piece[MaxColumns, MaxRows];

        InitiatePuzzle();

    }
    /// <summary>
    /// Does nothing when the current event is a mouse down. Otherwise it gives every piece the
    /// inverse of the Puzzle parent's x scale, so a parent scale of 2 gives the pieces 0.5 and
    /// their world size stays the same. It then moves each cell's piece to the cell named by its
    /// CurrentI and CurrentJ.
    /// </summary>
    void adjustPuzzle()
    {
        if (Event.current.rawType != EventType.MouseDown)
        {
            float scale = 1 / go[0].transform.parent.localScale.x;
            foreach (GameObject item in go)
            {
                item.transform.localScale = new Vector3(scale, scale, 1f);
            }
            for (int i = 0; i < MaxColumns; i++)
            {
                for (int j = 0; j < MaxRows; j++)
                {
                    Matrix[i, j].GameObject.transform.position = GetScreenCoordinates(Matrix[i, j].CurrentI, Matrix[i, j].CurrentJ);
                }
            }
        }
    }
    /// <summary>
    /// Sizes the play area from the first piece's sprite, so every piece is taken to be that size.
    /// The grid is centred on the origin plus bonusLevelOffset. For example, with pieces 2 wide and
    /// 1.5 high, MaxRows 4 and MaxColumns 3, GameArea starts at (-4, -2.25) and is 8 wide and 4.5
    /// high.
    /// </summary>
    void InitiatePuzzle()
    {
        SpriteRenderer spriteRendererOfFirstOne = go[0].GetComponent<SpriteRenderer>();
        float spriteWidth = spriteRendererOfFirstOne.sprite.bounds.size.x;
        float spriteHeight = spriteRendererOfFirstOne.sprite.bounds.size.y;
        Vector2 startBoundary = new Vector2(-spriteWidth * MaxRows / 2 + bonusLevelOffset.x, -spriteHeight * MaxColumns / 2 + bonusLevelOffset.y);
        GameArea = new Rect(startBoundary.x, startBoundary.y, spriteWidth * MaxRows, spriteHeight * MaxColumns);
        // Adding (ratio - 1) * x to x makes the frame's x scale ratio times its old value, and
        // then the bonus change is added. For the 8 by 4.5 area, an x scale of 1 becomes about
        // 1.78, while y changes only by the bonus value.
        PuzzleFrame.transform.localScale += new Vector3((GameArea.width / GameArea.height - 1) * PuzzleFrame.transform.localScale.x + bonusDeltaScale.x, bonusDeltaScale.y, 0);
        PuzzleFrame.transform.position += (Vector3)bonusLevelOffset;
        if (!isMethodA)
        {
            //随机隐藏一张
            int hidden = UnityEngine.Random.Range(0, MaxColumns * MaxRows);
            // Random.Range with ints leaves out the upper bound, so the index runs from 0 to cells
            // - 1. The hidden object's piece is the one the gap replaces. Shuffle finds it again
            // by its inactive flag and uses its index as the gap's home cell.
            go[hidden].SetActive(false);
        }
        for (int i = 0; i < MaxColumns; i++)
        {
            for (int j = 0; j < MaxRows; j++)
            {
                // Only active objects get a Piece, so in slide mode the hidden object's cell stays
                // null and becomes the gap.
                if (go[i * MaxRows + j].activeInHierarchy)
                {
                    go[i * MaxRows + j].transform.position = GetScreenCoordinates(i, j);
                    Matrix[i, j] = new Piece();
                    Matrix[i, j].GameObject = go[i * MaxRows + j];
                    Matrix[i, j].OriginalI = i;
                    Matrix[i, j].OriginalJ = j;
                    // Swap rewrites OriginalPosition to the position of whatever cell the piece
                    // moves to. From then on it marks the piece's current cell, not its solved
                    // one.
                    Matrix[i, j].OriginalPosition = Matrix[i, j].GameObject.transform.position;
                    Matrix[i, j].GameObject.AddComponent<DragOnPiece>();

                    // The raycasts in ExchangePiece and CheckPieceInput need a collider to hit the
                    // piece; CheckForVictory destroys it once the piece is right.
                    if (Matrix[i, j].GameObject.GetComponent<BoxCollider2D>() == null)
                        Matrix[i, j].GameObject.AddComponent<BoxCollider2D>();
                }
                else
                {
                    Matrix[i, j] = null;
                }
            }
        }
    }

    /// <summary>
    /// When the T key is released, moves every piece's object to its solved cell and sets its
    /// Current indices to match, without moving any entries in Matrix. CheckForVictory compares
    /// only Current and Original indices, so on the same frame it counts every piece as right and
    /// clears the puzzle. isAuto then keeps this time from being stored as a record.
    /// </summary>
    private void AutoTogether()
    {
        if (Input.GetKeyUp(KeyCode.T))
        {
            isAuto = true;
            for (int i = 0; i < MaxColumns; i++)
            {
                for (int j = 0; j < MaxRows; j++)
                {
                    if (Matrix[i, j] == null)
                        continue;
                    Matrix[i, j].GameObject.transform.position = GetScreenCoordinates(Matrix[i, j].OriginalI, Matrix[i, j].OriginalJ);

                    Matrix[i, j].CurrentI = Matrix[i, j].OriginalI;
                    Matrix[i, j].CurrentJ = Matrix[i, j].OriginalJ;
                }
            }
        }
    }
    /// <summary>
    /// Every non-empty cell is swapped with a random cell, which may be itself or the gap. Every
    /// piece therefore gets CurrentI and CurrentJ set by Swap before play starts. Some pieces may
    /// land back on their solved cell. Each slide flips both the order's parity and that of the
    /// gap's distance from its own cell, so in slide mode, where the two differ, no slides could
    /// solve the order and two pieces are swapped once more.
    /// </summary>
    void Shuffle()
    {
        // flips gains one for each swap that moves a piece to a different cell. A self-swap
        // changes nothing and isn't counted.
        int flips = 0;
        for (int i = 0; i < MaxColumns; i++)
        {
            for (int j = 0; j < MaxRows; j++)
            {
                if (Matrix[i, j] == null) continue;
                int randomi = UnityEngine.Random.Range(0, MaxColumns);
                int randomj = UnityEngine.Random.Range(0, MaxRows);
                if (randomi != i || randomj != j)
                    flips++;
                Swap(i, j, randomi, randomj);
            }
        }
        if (!isMethodA)
        {
            // The hidden object's index k gives the gap's solved cell (k / MaxRows, k % MaxRows),
            // and the loop adds the gap's Manhattan distance from it. For MaxRows 3 and k = 7 the
            // home cell is (2, 1), so a gap now at (0, 0) adds 3.
            int hidden = System.Array.FindIndex(go, g => !g.activeSelf);
            for (int i = 0; i < MaxColumns; i++)
                for (int j = 0; j < MaxRows; j++)
                    if (Matrix[i, j] == null)
                        flips += System.Math.Abs(i - hidden / MaxRows) + System.Math.Abs(j - hidden % MaxRows);
            // With a single gap, row 0 or row 1 starts with two pieces.
            int row = Matrix[0, 0] == null || Matrix[0, 1] == null ? 1 : 0;
            if (flips % 2 == 1)
                Swap(row, 0, row, 1);
        }
    }
    /// <summary>
    /// Exchanges the contents of two cells. For each cell that now holds a piece, it moves the
    /// piece's object there and sets OriginalPosition and the Current indices to that cell. The
    /// first cell must hold a piece, because after the exchange the second cell is read without a
    /// null check; the first cell may become the gap. Passing the same cell twice leaves the grid
    /// unchanged and only puts the piece back on its cell's position.
    /// </summary>
    void Swap(int i, int j, int random_i, int random_j)
    {
        Piece temp = Matrix[i, j];
        //把有道具的位置腾出来
        Matrix[i, j] = Matrix[random_i, random_j];
        //把Random位置的放到i,j上
        Matrix[random_i, random_j] = temp;
        //改变第一张图位置
        if (Matrix[i, j] != null)
        {
            Matrix[i, j].GameObject.transform.position = GetScreenCoordinates(i, j);
           
            Matrix[i, j].OriginalPosition = GetScreenCoordinates(i, j);
        }
        //改变第二张图的位置
        Matrix[random_i, random_j].GameObject.transform.position = GetScreenCoordinates(random_i, random_j);
        Matrix[random_i, random_j].OriginalPosition = GetScreenCoordinates(random_i, random_j);

        if (Matrix[i, j] != null)
        {
            Matrix[i, j].CurrentI = i;
            Matrix[i, j].CurrentJ = j;
        }
        Matrix[random_i, random_j].CurrentI = random_i;
        Matrix[random_i, random_j].CurrentJ = random_j;
    }
    // Update is called once per frame
    void Update()
    {
        // Each frame plays a casual voice when one is due (except on level 14), requests the
        // achievements for the current state, and then runs the step for gameState.
        // setGameAchievement runs before the switch, so it sees the Start state for exactly one
        // frame.
        if (level != 14)
            playRandomVoice(10f, 20f);
        setGameAchievement();

        switch (gameState)
        {
            case GameState.Start:
                // Start lasts one frame: the shuffle runs once, then dragging is allowed and play
                // begins.
                Shuffle();
                DragOnPiece.isDraggable = true;
                gameState = GameState.Playing;
                break;
            // The T shortcut is applied before the victory check. The check only sees moves that
            // Swap has already committed in an earlier Animating frame.
            case GameState.Playing:
                AutoTogether();
                CheckForVictory();
                TimeControl();
                if (isMethodA)
                    ExchangePiece();
                else
                    CheckPieceInput();

                break;
            case GameState.Animating:
                // AnimateMovement puts the piece on its target at once, so the end check passes on
                // this same frame and Swap commits the move.
                AnimateMovement(PieceToAnimate, Time.deltaTime);
                CheckIfAnimationEnded();
                break;
            case GameState.EndPuzzle:
                //等動畫播完
                if (isAnimationOver(ClearSign, "Base Layer.Idle"))
                {
                    // Once ClearSign's animator is in Base Layer.Idle, the clear sign and the
                    // progress panel are hidden and guessing starts on the next frame.
                    gameState = GameState.StartGuess;
                    ClearSign.SetActive(false);
                    Progress.SetActive(false);
                }
                break;
            case GameState.StartGuess:
                // InitiateGuess moves the state on to Guessing, so this case runs for one frame.
                InitiateGuess();
                break;
            case GameState.Guessing:
                // lastTime is non-zero only after StartRound, and NewRound sets it back to 0. A
                // new round is therefore prepared once, 3 seconds after each round, while the
                // session has fewer than two wins.
                if (lastTime!=0 && winTimes < 2 && Time.time - lastTime >= 3f)
                {
                    NewRound();
                }
                else if (winTimes >= 2 && Time.time - lastTime >= 3f)
                {
                    // Three seconds after the second win, the guess scene closes, the highest
                    // level reached is saved to PlayerPrefs and to SaveSystem, and End follows.
                    // Mathf.Max keeps a replay of an earlier level from lowering the saved value.
                    StartInteract();
                    Constants.CurrentLevel = Mathf.Max(Constants.CurrentLevel, level);
                    PlayerPrefs.SetInt("Level", Constants.CurrentLevel);
                    SaveSystem.SaveLevel(Constants.CurrentLevel);
                    gameState = GameState.End;
                }
                break;
            case GameState.End:
                // End runs every frame. The next-level button shows only below
                // Constants.LevelNumber, the re-guess button always.
                if (level< Constants.LevelNumber)
                    NextButton.gameObject.SetActive(true);

                ReguessBtn.gameObject.SetActive(true);
                break;

        }
    }

    /// <summary>
    /// Handles a mouse release in exchange mode. The piece whose SpriteRenderer sortingOrder is 1
    /// is taken as the one being released; if it has lost its collider because it is already right,
    /// nothing happens. If the release lands on another piece inside GameArea, that piece and the
    /// released piece trade cells. Otherwise the released piece goes back to its own cell. Either
    /// way, Animating then calls Swap with the moving piece's cell and (toAnimateI, toAnimateJ).
    /// </summary>
    void ExchangePiece()
    {
        if (Input.GetMouseButtonUp(0) && DragOnPiece.isDraggable)
        {

            // Exchange mode has no gap, so every cell holds a piece and these scans need no null
            // check.
            for (int i = 0; i < MaxColumns; i++)
            {
                for (int j = 0; j < MaxRows; j++)
                {
                    if (Matrix[i, j].GameObject.GetComponent<SpriteRenderer>().sortingOrder == 1)

                    {
                        if (Matrix[i, j].GameObject.GetComponent<BoxCollider2D>() == null)
                        {
                            return;
                        }
                        toAnimateI = i;
                        toAnimateJ = j;
                        break;
                    }
                }
            }
            if (Matrix[toAnimateI, toAnimateJ].GameObject.GetComponent<BoxCollider2D>() == null)
            {
                return;
            }
            // The released piece's collider is off during the raycast, so the ray hits the piece
            // under it rather than the released piece itself.
            Matrix[toAnimateI, toAnimateJ].GameObject.GetComponent<BoxCollider2D>().enabled = false;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Solved pieces have no collider, so a release can only swap with a piece that is not
            // yet in place.
            if (hit.collider != null && GameArea.Contains(mousePos))
            {
                EazySoundManager.PlaySound(puzzleMove);
                string figureName = hit.collider.gameObject.name;
                string[] array = figureName.Split('-');
                // The hit object's name gives its original indices; a name whose second and third
                // parts are "2" and "1" gives (2, 1). The scan then finds which cell holds that
                // piece now.
                int choseOriginalI = int.Parse(array[1]);
                int choseOriginalJ = int.Parse(array[2]);
                int choseCurrentI = -1, choseCurrentJ = -1;

                for (int i = 0; i < MaxColumns; i++)
                {
                    if(choseCurrentI!=-1)
                        break;
                    for (int j = 0; j < MaxRows; j++)
                    {
                        if (Matrix[i, j].OriginalI == choseOriginalI && Matrix[i, j].OriginalJ == choseOriginalJ)
                        {
                            choseCurrentI = i;
                            choseCurrentJ = j;
                            break;
                        }
                    }
                }
                // Because OriginalPosition holds a piece's current cell position, the released
                // piece snaps onto the hit piece's cell and the hit piece is sent to the released
                // piece's cell.
                Matrix[toAnimateI, toAnimateJ].GameObject.transform.position = Matrix[choseCurrentI, choseCurrentJ].OriginalPosition;
                screenPositionToAnimate = Matrix[toAnimateI, toAnimateJ].OriginalPosition;
                PieceToAnimate = Matrix[choseCurrentI, choseCurrentJ];
            }
            else
            {
                // On a missed release, the released piece itself is moved back to its own cell, so
                // the later Swap gets the same cell twice and the grid stays as it was.
                screenPositionToAnimate = Matrix[toAnimateI, toAnimateJ].OriginalPosition;
                PieceToAnimate = Matrix[toAnimateI, toAnimateJ];
            }
            Matrix[toAnimateI, toAnimateJ].GameObject.GetComponent<BoxCollider2D>().enabled = true;
            // Back to order 0, so the next release scan won't pick this piece unless its order is
            // set to 1 again.
            Matrix[toAnimateI, toAnimateJ].GameObject.GetComponent<SpriteRenderer>().sortingOrder = 0;

            gameState = GameState.Animating;

        }
    }

    /// <summary>
    /// Handles a click in slide mode. It finds the clicked piece's cell, skipping the null gap,
    /// then looks for the gap next to it above, left, below and right, in that order. If the gap is
    /// there, the piece is sent into it. With a single gap, at most one neighbour can match. Pieces
    /// that are already right have no collider, so they can't be clicked and stay put.
    /// </summary>
    void CheckPieceInput()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
            if (hit.collider != null)
            {
                string figureName = hit.collider.gameObject.name;
                string[] array = figureName.Split('-');
                int choseOriginalI = int.Parse(array[1]);
                int choseOriginalJ = int.Parse(array[2]);
                int choseCurrentI = -1, choseCurrentJ = -1;

                //找到被选中的图在矩阵中的位置
                for (int i = 0; i < MaxColumns; i++)
                {
                    if (choseCurrentI != -1)
                        break;
                    for (int j = 0; j < MaxRows; j++)
                    {
                        if (choseCurrentJ != -1)
                            break;
                        if (Matrix[i, j] == null)
                            continue;
                        if (Matrix[i, j].OriginalI == choseOriginalI && Matrix[i, j].OriginalJ == choseOriginalJ)
                        {
                            choseCurrentI = i;
                            choseCurrentJ = j;
                        }
                    }
                }

                bool foundCanMove = false;
                // Each bounds check comes before the neighbour test, so edge pieces never index
                // outside Matrix; a piece with i = 0 never checks above.
                if (choseCurrentI > 0 && Matrix[choseCurrentI - 1, choseCurrentJ] == null)
                {
                    foundCanMove = true;
                    toAnimateI = choseCurrentI - 1;
                    toAnimateJ = choseCurrentJ;
                }
                else if (choseCurrentJ > 0 && Matrix[choseCurrentI, choseCurrentJ - 1] == null)
                {
                    foundCanMove = true;
                    toAnimateI = choseCurrentI;
                    toAnimateJ = choseCurrentJ - 1;
                }
                else if (choseCurrentI < MaxColumns - 1 && Matrix[choseCurrentI + 1, choseCurrentJ] == null)
                {
                    foundCanMove = true;
                    toAnimateI = choseCurrentI + 1;
                    toAnimateJ = choseCurrentJ;
                }
                else if (choseCurrentJ < MaxRows - 1 && Matrix[choseCurrentI, choseCurrentJ + 1] == null)
                {
                    foundCanMove = true;
                    toAnimateI = choseCurrentI;
                    toAnimateJ = choseCurrentJ + 1;
                }

                if (foundCanMove)
                {
                    // toAnimate holds the gap cell. CheckIfAnimationEnded hands it to Swap, so the
                    // piece's old cell becomes the new gap.
                    screenPositionToAnimate = GetScreenCoordinates(toAnimateI, toAnimateJ);
                    PieceToAnimate = Matrix[choseCurrentI, choseCurrentJ];
                    gameState = GameState.Animating;
                }
            }
        }
    }



    /// <summary>
    /// A factor of 1 makes Lerp return the target itself, so the piece reaches it in one call and
    /// the time argument plays no part. Going through Vector2 sets z to 0, the same z that
    /// GetScreenCoordinates uses.
    /// </summary>
    void AnimateMovement(Piece toMove, float time)
    {
        toMove.GameObject.transform.position = Vector2.Lerp(toMove.GameObject.transform.position, screenPositionToAnimate, 1f);
    }

    /// <summary>
    /// Commits the move once the piece is within 0.1 world units of its target. Swap gets the
    /// moving piece's cell first because that cell must hold a piece. It exchanges the grid
    /// entries, repositions both and updates the Current indices, and then input resumes.
    /// </summary>
    void CheckIfAnimationEnded()
    {
        if (Vector2.Distance(PieceToAnimate.GameObject.transform.position, screenPositionToAnimate) < 0.1f)
        {
            Swap(PieceToAnimate.CurrentI, PieceToAnimate.CurrentJ, toAnimateI, toAnimateJ);

            gameState = GameState.Playing;
        }
    }
    /// <summary>
    /// Formats whole seconds as minutes and two-digit seconds. The minute format pads only to its
    /// own digit count, so minutes are never zero-padded. For example, 125 gives "2:05", 59 gives
    /// "0:59" and 3725 gives "62:05".
    /// </summary>
    public static string NumberToTime(int num)
    {
        
        int min = num / 60;
        int sec = num - min * 60;
        return $"{min.ToString("D" + min.ToString().Length)}:{sec.ToString("D2")}";
    }
    /// <summary>
    /// Adds frame time to timeSpend unless paused, either by Pause or by clearing the puzzle. It
    /// shows the total on the Timer label, cut down to whole seconds.
    /// </summary>
    private void TimeControl()
    {
        if (isPaused)
        {
            return;
        }
        
        TextMeshProUGUI TextTime = Progress.transform.Find("Timer").gameObject.GetComponent<TextMeshProUGUI>();
        timeSpend += Time.deltaTime;
        TextTime.text = NumberToTime((int)timeSpend); 
    }

    /// <summary>
    /// Shows the puzzle time under TimeResult and marks a new best; nothing is shown or stored
    /// after the T shortcut. The key comes from the mode's enum name: NormalTime or HardTime on
    /// level 13, NewYearNormal or NewYearHard on level 14. A stored 0 counts as no record yet. Only
    /// levels 13 and up write a record.
    /// </summary>
    private void SaveTimeAndShow()
    {
        if (isAuto)
            return;
        GameObject timerRecord = Progress.transform.Find("TimeResult").gameObject;
        timerRecord.SetActive(true);
        TextMeshProUGUI newRecordTextTime = timerRecord.GetComponent<TextMeshProUGUI>();
        newRecordTextTime.text = NumberToTime((int)timeSpend);
        string saveKind = string.Empty;
        if(level==13)
            saveKind = GameMode.ToString() + "Time";
        else if (level == 14)
            saveKind = "NewYear" + GameMode.ToString();
        float bestTime = PlayerPrefs.GetFloat(saveKind, 0);
        if (bestTime == 0 || timeSpend < bestTime)
        {
            Progress.transform.Find("TimeResult/New").gameObject.SetActive(true);
            if(level >= 13)
                PlayerPrefs.SetFloat(saveKind, timeSpend);
        }
    }

    /// <summary>
    /// Public switch for the puzzle timer; the victory check also sets this flag to stop the clock.
    /// </summary>
    public void Pause(bool paused)
    {
        isPaused = paused;
    }
    /// <summary>
    /// Runs once for each change in the right-piece count. CheckForVictory subscribes it and
    /// updates rightNumber before the event is raised, and every path here unsubscribes it. The bar
    /// fill is right pieces over all cells, gap included. For example, 4 right pieces on a 3 by 3
    /// grid give 4/9, about 0.44, reached by a 0.2 s LeanTween.
    /// </summary>
    private void SetProgress(EventInfo en)
    {
        Image ImageProgress = Progress.transform.Find("bar").GetComponent<Image>();
        float subAmount = (float)rightNumber / Matrix.Length;

        LeanTween.value(ImageProgress.gameObject, ImageProgress.fillAmount, subAmount, 0.2f).setOnUpdate((float val) => {
            ImageProgress.fillAmount = val;
        });

        if (level == 13)
        {
            // On level 13, each change replays the hearts animation on layer 0 from its start.
            Progress.transform.Find("Hearts").GetComponent<Animator>().Play("HeartsAnimation",0,0);
        }

        // Without the DLC, the L2Dkanban stages below are skipped.
        if (!MenuManager.DLC)
        {
            OnPRightListeners -= SetProgress;
            return;
        }

        Animator K2D = Progress.transform.Find("L2Dkanban").GetComponent<Animator>();
        // max counts how many quarters the fill has reached. For example, 0.44 passes 1/4 but not
        // 2/4, so max is 1. It reaches 4 only when rightNumber equals Matrix.Length.
        int max = 0;
        for (int i = 0; i < progressStep; i++)
        {
            if ((float)(i + 1) / progressStep > subAmount)
            {
                break;
            }
            max = i + 1;
        }
        // Only a new, higher stage plays a voice and moves the character on. Each stage sets its
        // own animator bool and clears the previous one, so a jump from stage 0 to 2 sets toB3
        // without ever setting toA3.
        if (max > curStep)
        {
            Debug.Log("curStep:" + curStep);
            int index = UnityEngine.Random.Range(0, winVoices.Length);
            EazySoundManager.PlaySound(winVoices[index]);

            if (max == 1) {
                K2D.SetBool("toA3", true);
            }
            else if (max == 2) {
                K2D.SetBool("toA3", false);
                K2D.SetBool("toB3", true);
            }
            else if (max == 3) {
                K2D.SetBool("toB3", false);
                K2D.SetBool("toC3", true);
            }
            else if (max == 4) {
                K2D.SetBool("toC3", false);
                K2D.SetBool("toD3", true);
            }
            curStep = max;
        }
        OnPRightListeners -= SetProgress;
    }
    /// <summary>
    /// True while layer 0's current state has the given name; the EndPuzzle case uses "Base
    /// Layer.Idle" to wait for the clear sign.
    /// </summary>
    private bool isAnimationOver(GameObject movingObj ,string state)
    {
        
        if (movingObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state))
        {
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// True once layer 0's current state has played through at least once, that is, when its
    /// normalized time reaches 1.
    /// </summary>
    private bool isAnimationOver(GameObject movingObj)
    {
        if (movingObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Destroys the object of each piece still in Matrix, skipping the gap cell, and every child of
    /// the main camera. Matrix keeps its entries, which then refer to destroyed objects. By the
    /// time this runs, the state has already left Playing.
    /// </summary>
    void DestroyPuzzle()
    {
        for (int i = 0; i < MaxColumns; i++)
        {
            for (int j = 0; j < MaxRows; j++)
            {
                if (Matrix[i, j] == null)
                    continue;
                Destroy(Matrix[i, j].GameObject);
            }
        }
        foreach (Transform child in Camera.main.transform)
        {
            Destroy(child.gameObject);
        }

    }
    /// <summary>
    /// Recounts from scratch, on each Playing frame, every piece whose Current indices match its
    /// Original ones. Each counted piece has 0.2 added to its alpha and loses its drag component
    /// and collider, so it can't be hit, dragged or swapped again. When the count changes,
    /// SetProgress is subscribed and a sound plays. pieceRight raises the event at the end of every
    /// call.
    /// </summary>
    void CheckForVictory()
    {
        int count = 0;
        for (int i = 0; i < MaxColumns; i++)
        {
            for (int j = 0; j < MaxRows; j++)
            {
                if (Matrix[i, j] == null)
                    continue;
                if (Matrix[i, j].CurrentI == Matrix[i, j].OriginalI && Matrix[i, j].CurrentJ == Matrix[i, j].OriginalJ)
                {
                    Matrix[i, j].GameObject.GetComponent<SpriteRenderer>().color += new Color(0f, 0f, 0f, 0.2f);
                    count++;
                    //对了就不能动
                    Destroy(Matrix[i, j].GameObject.GetComponent<DragOnPiece>());
                    Destroy(Matrix[i, j].GameObject.GetComponent<BoxCollider2D>());
                }
            }
        }
        if (rightNumber != count)
        {

            OnPRightListeners += SetProgress;
            rightNumber = count;
            EazySoundManager.PlaySound(pieceRightAC,0.3f);


        }
        // Clearing stops dragging and the timer before SaveTimeAndShow reads timeSpend. The slide
        // mode's gap is a cell with no piece, so it is not counted.
        if (count == Matrix.Length - (isMethodA ? 0 : 1))
        {
            // On a 3 by 4 grid, this point is reached at 12 right pieces in exchange mode and at
            // 11 in slide mode.
            DragOnPiece.isDraggable = false;
            isPaused = true;
            EazySoundManager.PlaySound(puzzleClear);
            ClearSign.SetActive(true);
 
            SaveTimeAndShow();
            // EndPuzzle makes setGameAchievement request the clear achievements, and makes Update
            // wait for the clear sign's idle state.
            gameState = GameState.EndPuzzle;
        }

        pieceRight();
    }

    /// <summary>
    /// Maps cell (i, j) to world space: j steps right from GameArea's left edge and i steps down
    /// from its top edge, one sprite size per step. With GameArea (-4, -2.25, 8, 4.5) and pieces 2
    /// by 1.5, cell (1, 2) lands at (0, 0.75). The cells line up only if every piece has the first
    /// piece's size.
    /// </summary>
    Vector3 GetScreenCoordinates(int i, int j)
    {
        //第一项float的宽高
        SpriteRenderer spriteRendererOfFirstOne = go[0].GetComponent<SpriteRenderer>();
        float spriteWidth = spriteRendererOfFirstOne.sprite.bounds.size.x;
        float spriteHeight = spriteRendererOfFirstOne.sprite.bounds.size.y;

        return new Vector3(GameArea.x + j * spriteWidth, GameArea.y + GameArea.height - spriteHeight * i, 0);
    }

    /// <summary>
    /// Counts voiceCreateTime down by frame time. When it reaches 0 or less, it plays a random
    /// casual clip and draws a new wait between minTime and maxTime seconds, which Update passes as
    /// 10 and 20.
    /// </summary>
    void playRandomVoice(float minTime, float maxTime) {
        voiceCreateTime -= Time.deltaTime;
        if (voiceCreateTime <= 0f) {
            voiceCreateTime = UnityEngine.Random.Range(minTime, maxTime);
            int index = UnityEngine.Random.Range(0, casualVoices.Length);
            EazySoundManager.PlaySound(casualVoices[index]);
        }
    }

    /// <summary>
    /// Starts the guess phase with bgmB and grows GuessImg to half scale with a shake ease.
    /// ResetGuess sets its scale to 0 first, so a replay grows it from nothing again.
    /// </summary>
    void InitiateGuess()
    {
        EazySoundManager.PlayMusic(bgmB, 1f, true, false, Constants.BgmFadeTime, Constants.BgmFadeTime);

        GuessImg.SetActive(true);
        GuessImg.LeanScale(new Vector3(0.5f, 0.5f, 1.0f), 0.4f).setEase(LeanTweenType.easeShake);
        // The state moves on at once, so this runs only once. The puzzle is destroyed and the
        // guess panel shown 0.6 s later, once the 0.4 s scale tween on GuessImg has played.
        gameState = GameState.Guessing;
        GuessImg.LeanDelayedCall(0.6f, () =>
        {
            DestroyPuzzle();
            GuessPanel.SetActive(true);
        });
    }

    /// <summary>
    /// Plays one round for the hand picked from the passed object's name: btn_scissors, btn_rock or
    /// btn_paper. Any other name keeps the previous choice. Setting lastTime makes Update prepare
    /// the next round, or finish after two wins, 3 seconds later. The opponent's hand is a random 0
    /// to 2, because Random.Range with ints leaves out 3.
    /// </summary>
    public void StartRound(GameObject hand)
    {
        lastTime = Time.time;
        roundTimes++;

        // Resetting Enter before setting Out keeps a pending Enter trigger from pulling the panel
        // straight back in.
        GuessPanel.GetComponent<Animator>().ResetTrigger("Enter");
        GuessPanel.GetComponent<Animator>().SetTrigger("Out");
        //my hand
        if (hand.name == "btn_scissors")
        {
            myChoice = GuessHand.Scissors;
        }
        else if (hand.name == "btn_rock")
        {
            myChoice = GuessHand.Rock;
        }
        else if (hand.name == "btn_paper")
        {
            myChoice = GuessHand.Paper;
        }
        int herChoice = UnityEngine.Random.Range(0, 3);
        ShowHand(Myhand, myChoice);
        ShowHand(Herhand, (GuessHand)herChoice);
        ShowResult(CheckWinner((int)myChoice, herChoice));
    }

    /// <summary>
    /// Clears lastTime, so Update won't call this again until the next StartRound. It brings the
    /// hand panel back in and, after a win, moves the figure to the sprite for the current win
    /// count. It also hides the result sign and the children of both hands. The win and lose
    /// triggers are reset so an unused one doesn't fire in the next round.
    /// </summary>
    private void NewRound()
    {
        lastTime = 0f;
        if (winTimes < 2)
        {
            GuessPanel.GetComponent<Animator>().ResetTrigger("Out");
            GuessPanel.GetComponent<Animator>().SetTrigger("Enter");
        }
        else
        {
            GuessPanel.SetActive(false);
        }
        if (isWin)
        {
            isWin = false;
            // After the first win, winTimes is 1 and the figure becomes Figures[1].
            GuessImg.transform.Find("figure").gameObject.GetComponent<SpriteRenderer>().sprite = Figures[winTimes];
        }


        //把Result hand全关起来
        Animator ResultAnimator = GuessImg.GetComponent<Animator>();
        ResultAnimator.ResetTrigger("lose");
        ResultAnimator.ResetTrigger("win");
        foreach (Transform child in GuessResult.transform)
        {
            child.gameObject.SetActive(false);
        }
        foreach (Transform child in Myhand.transform)
        {
            child.gameObject.SetActive(false);
        }
        foreach (Transform child in Herhand.transform)
        {
            child.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Shows the sign and plays the sounds for one round. Only a win shakes the camera, sets isWin
    /// and adds to winTimes, which Update reads to end the session at two wins. A loss or a win
    /// also plays a random line from the matching voice list.
    /// </summary>
    void ShowResult(GuessState theState)
    {
        Animator ResultAnimator = GuessImg.GetComponent<Animator>();

        GuessResult.SetActive(true);
        if (theState  == GuessState.Lose)
        {
            GuessResult.transform.Find("LOSE").gameObject.SetActive(true);
            ResultAnimator.SetTrigger("lose");
            int index = UnityEngine.Random.Range(0, loseVoices.Length);
            EazySoundManager.PlaySound(loseVoices[index]);
            EazySoundManager.PlaySound(roundLose,0.5f);
        }
        else if (theState == GuessState.Draw)
        {
            GuessResult.transform.Find("DRAW").gameObject.SetActive(true);
            EazySoundManager.PlaySound(roundDraw);
        }
        else if (theState == GuessState.Win)
        {
            CameraShake();
            ResultAnimator.SetTrigger("win");
            GuessResult.transform.Find("WIN").gameObject.SetActive(true);
            int index = UnityEngine.Random.Range(0, winVoices.Length);
            EazySoundManager.PlaySound(winVoices[index]);
            EazySoundManager.PlaySound(roundWin,0.5f);
            isWin = true;
            winTimes++;
        }
    }
    /// <summary>
    /// Activates the container and the child for the given hand, and fires that child's Enter
    /// trigger. Any value other than Scissors or Rock shows paper.
    /// </summary>
    void ShowHand(GameObject handAll, GuessHand handIdx)
    {
        handAll.SetActive(true);
        GameObject hand;
        if (handIdx == GuessHand.Scissors)
        {
            hand = handAll.transform.Find("scissors").gameObject;
        }
        else if (handIdx == GuessHand.Rock)
        {
            hand = handAll.transform.Find("rock").gameObject;
        }
        else
        {
            hand = handAll.transform.Find("paper").gameObject;
        }
        hand.SetActive(true);
        hand.GetComponent<Animator>().SetTrigger("Enter");
    }
    /// <summary>
    /// A hand beats the one numbered one below it, and 0 beats 2, so the three hands form a cycle.
    /// For example, 2 against 1 gives a difference of 1, a win; 0 against 2 gives -2, a win; 1
    /// against 2 gives -1, a loss. Equal numbers draw.
    /// </summary>
    GuessState CheckWinner(int myChoice, int herChoice)
    {
        if (myChoice - herChoice == 1 || myChoice - herChoice == -2)
        {
            return GuessState.Win;
        }
        else if (myChoice == herChoice)
        {
            return GuessState.Draw;
        }
        return GuessState.Lose;
    }
    /// <summary>
    /// Fires the camera animator's Shake trigger, then sets it back to Idle after the length of the
    /// clip named cameraShake. If no such clip exists, the length is 0 and the return to Idle is
    /// scheduled with no delay.
    /// </summary>
    void CameraShake()
    {
        Animator animator = Camera.main.GetComponent<Animator>();
        animator.ResetTrigger("Idle");
        animator.SetTrigger("Shake");
        float len = GetLengthByName(Camera.main.GetComponent<Animator>(), "cameraShake");
        LeanTween.delayedCall(Camera.main.gameObject, len, () =>
        {
            //设置回Idle

            animator.ResetTrigger("Shake");
            animator.SetTrigger("Idle");
        });
    }

    //用其名字来取得动画片段
    public static float GetLengthByName(Animator animator, string name)
    {
        // Returns the length in seconds of the first clip in the animator's controller whose name
        // matches exactly, or 0 when none does.
        float time = 0;
        AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;//这一个存着其所有动画片段
        foreach (var clip in clips)
        {
            if (clip.name.Equals(name))
            {
                time = clip.length;
                break;
            }
        }
        return time;
    }
    /// <summary>
    /// Closes the guess session after two wins. It clears lastTime, hides the panel, shows the
    /// figure for the final win count and fires the over trigger. It then hides the figure's
    /// children, the result signs and both hands. The sprite is set before winTimes goes back to 0
    /// because it is indexed by the win count, which gives Figures[2] after two wins.
    /// </summary>
    void StartInteract()
    {
        lastTime = 0f;
        GuessPanel.SetActive(false);
        GuessImg.transform.Find("figure").gameObject.GetComponent<SpriteRenderer>().sprite = Figures[winTimes];
        GuessImg.GetComponent<Animator>().SetTrigger("over");
        winTimes = 0;

        //把Result hand全关起来
        foreach (Transform child in GuessImg.transform.Find("figure"))
        {
            child.gameObject.SetActive(false);
        }
        foreach (Transform child in GuessResult.transform)
        {
            child.gameObject.SetActive(false);
        }
        foreach (Transform child in Myhand.transform)
        {
            child.gameObject.SetActive(false);
        }
        foreach (Transform child in Herhand.transform)
        {
            child.gameObject.SetActive(false);
        }


    }
    /// <summary>
    /// Requests achievements for the current state and level through SteamAchievements; on levels 1
    /// to 12 it also records them with SaveSystem, while levels 13 and 14 only make the request.
    /// Update calls it every frame, so each request repeats for as long as its state lasts, except
    /// in Start, which lasts one frame. Each level uses its own ids.
    /// </summary>
    private void setGameAchievement()
    {
        switch (gameState)
        {
            case GameState.Start:

                if (level == 1)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(2);
                    SaveSystem.SaveLocalAchievement(2);
                }
                else if (level == 2)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(8);
                    SaveSystem.SaveLocalAchievement(8);
                }
                else if (level == 3)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(14);
                    SaveSystem.SaveLocalAchievement(14);
                }
                else if (level == 4)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(20);
                    SaveSystem.SaveLocalAchievement(20);
                }
                else if (level == 5)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(26);
                    SaveSystem.SaveLocalAchievement(26);
                }
                else if (level == 6)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(32);
                    SaveSystem.SaveLocalAchievement(32);
                }
                else if (level == 7)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(38);
                    SaveSystem.SaveLocalAchievement(38);
                }
                else if (level == 8)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(44);
                    SaveSystem.SaveLocalAchievement(44);
                }
                else if (level == 9)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(50);
                    SaveSystem.SaveLocalAchievement(50);
                }
                else if (level == 10)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(56);
                    SaveSystem.SaveLocalAchievement(56);
                }

                else if (level == 11)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(62);
                    SaveSystem.SaveLocalAchievement(62);
                }
                else if (level == 12)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(69);
                    SaveSystem.SaveLocalAchievement(69);
                }
                else if (level == 13)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(93);
                    
                }
                else if (level == 14)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(99);
                    
                }

                break;
            // Clear achievements; levels 11 and 12 grant two ids each. On levels 13 and 14, one
            // more id is added in hard mode when the time is 420 seconds or less and the T
            // shortcut wasn't used.
            case GameState.EndPuzzle:
                if (level == 1)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(3);
                    SaveSystem.SaveLocalAchievement(3);
                }
                else if (level == 2)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(9);
                    SaveSystem.SaveLocalAchievement(9);
                }
                else if (level == 3)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(15);
                    SaveSystem.SaveLocalAchievement(15);
                }
                else if (level == 4)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(21);
                    SaveSystem.SaveLocalAchievement(21);
                }
                else if (level == 5)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(27);
                    SaveSystem.SaveLocalAchievement(27);
                }
                else if (level == 6)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(33);
                    SaveSystem.SaveLocalAchievement(33);
                }
                else if (level == 7)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(39);
                    SaveSystem.SaveLocalAchievement(39);
                }
                else if (level == 8)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(45);
                    SaveSystem.SaveLocalAchievement(45);
                }
                else if (level == 9)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(51);
                    SaveSystem.SaveLocalAchievement(51);
                }
                else if (level == 10)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(57);
                    SaveSystem.SaveLocalAchievement(57);
                }

                else if (level == 11)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(63);
                    SaveSystem.SaveLocalAchievement(63);

                    SteamAchievements.instance.UnlockSteamAchievement(64);
                    SaveSystem.SaveLocalAchievement(64);
                }
                else if (level == 12)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(70);
                    SaveSystem.SaveLocalAchievement(70);

                    SteamAchievements.instance.UnlockSteamAchievement(71);
                    SaveSystem.SaveLocalAchievement(71);
                }
                else if (level == 13)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(94);
                    if (GameMode == Mode.Hard && !isAuto && timeSpend <= 420f)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(98);
                    }
                }
                else if (level == 14)
                {
                    SteamAchievements.instance.UnlockSteamAchievement(100);
                    if (GameMode == Mode.Hard && !isAuto && timeSpend <= 420f)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(104);
                    }
                }
                break;
            // winTimes is read on each Guessing frame. The one-win ids are therefore requested
            // from the first win until the second, and the two-win ids during the 3 seconds before
            // End.
            case GameState.Guessing:
                if (winTimes == 1)
                {
                    if (level == 1)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(4);
                        SaveSystem.SaveLocalAchievement(4);
                    }
                    else if (level == 2)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(10);
                        SaveSystem.SaveLocalAchievement(10);
                    }
                    else if (level == 3)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(16);
                        SaveSystem.SaveLocalAchievement(16);
                    }
                    else if (level == 4)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(22);
                        SaveSystem.SaveLocalAchievement(22);
                    }
                    else if (level == 5)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(28);
                        SaveSystem.SaveLocalAchievement(28);
                    }
                    else if (level == 6)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(34);
                        SaveSystem.SaveLocalAchievement(34);
                    }
                    else if (level == 7)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(40);
                        SaveSystem.SaveLocalAchievement(40);
                    }
                    else if (level == 8)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(46);
                        SaveSystem.SaveLocalAchievement(46);
                    }
                    else if (level == 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(52);
                        SaveSystem.SaveLocalAchievement(52);
                    }
                    else if (level == 10)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(58);
                        SaveSystem.SaveLocalAchievement(58);
                    }

                    else if (level == 11)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(65);
                        SaveSystem.SaveLocalAchievement(65);
                    }
                    else if (level == 12)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(72);
                        SaveSystem.SaveLocalAchievement(72);
                    }
                    else if (level == 13)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(95);
                    }
                    else if (level == 14)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(101);
                    }
                }
                if (winTimes == 2)
                {
                    if (level == 1)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(5);
                        SaveSystem.SaveLocalAchievement(5);
                    }
                    else if (level == 2)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(11);
                        SaveSystem.SaveLocalAchievement(11);
                    }
                    else if (level == 3)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(17);
                        SaveSystem.SaveLocalAchievement(17);
                    }
                    else if (level == 4)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(23);
                        SaveSystem.SaveLocalAchievement(23);
                    }
                    else if (level == 5)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(29);
                        SaveSystem.SaveLocalAchievement(29);
                    }
                    else if (level == 6)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(35);
                        SaveSystem.SaveLocalAchievement(35);
                    }
                    else if (level == 7)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(41);
                        SaveSystem.SaveLocalAchievement(41);
                    }
                    else if (level == 8)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(47);
                        SaveSystem.SaveLocalAchievement(47);
                    }
                    else if (level == 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(53);
                        SaveSystem.SaveLocalAchievement(53);
                    }
                    else if (level == 10)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(59);
                        SaveSystem.SaveLocalAchievement(59);
                    }
                    else if (level == 11)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(66);
                        SaveSystem.SaveLocalAchievement(66);
                    }
                    else if (level == 12)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(73);
                        SaveSystem.SaveLocalAchievement(73);
                    }
                    else if (level == 13)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(96);
                        SteamAchievements.instance.UnlockSteamAchievement(97);
                    }
                    else if (level == 14)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(102);
                        SteamAchievements.instance.UnlockSteamAchievement(103);
                    }
                }
                break;
            case GameState.End:
                
                // Each of levels 1 to 12 grants one id for finishing. A second id comes when the
                // session took exactly 2 rounds, meaning two wins in a row, or 9 rounds or more.
                // Level 12 grants a third id, and levels 13 and 14 have none here.
                if (level == 1)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(6);
                        SaveSystem.SaveLocalAchievement(6);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(7);
                    SaveSystem.SaveLocalAchievement(7);
                }
                else if (level == 2)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(12);
                        SaveSystem.SaveLocalAchievement(12);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(13);
                    SaveSystem.SaveLocalAchievement(13);
                }
                else if (level == 3)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(18);
                        SaveSystem.SaveLocalAchievement(18);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(19);
                    SaveSystem.SaveLocalAchievement(19);
                }
                else if (level == 4)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(24);
                        SaveSystem.SaveLocalAchievement(24);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(25);
                    SaveSystem.SaveLocalAchievement(25);
                }
                else if (level == 5)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(30);
                        SaveSystem.SaveLocalAchievement(30);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(31);
                    SaveSystem.SaveLocalAchievement(31);
                }
                else if (level == 6)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(36);
                        SaveSystem.SaveLocalAchievement(36);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(37);
                    SaveSystem.SaveLocalAchievement(37);
                }
                else if (level == 7)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(42);
                        SaveSystem.SaveLocalAchievement(42);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(43);
                    SaveSystem.SaveLocalAchievement(43);
                }
                else if (level == 8)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(48);
                        SaveSystem.SaveLocalAchievement(48);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(49);
                    SaveSystem.SaveLocalAchievement(49);
                }
                else if (level == 9)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(54);
                        SaveSystem.SaveLocalAchievement(54);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(55);
                    SaveSystem.SaveLocalAchievement(55);
                }
                else if (level == 10)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(60);
                        SaveSystem.SaveLocalAchievement(60);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(61);
                    SaveSystem.SaveLocalAchievement(61);
                }
                else if (level == 11)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(67);
                        SaveSystem.SaveLocalAchievement(67);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(68);
                    SaveSystem.SaveLocalAchievement(68);
                   
                }
                else if (level == 12)
                {
                    if (roundTimes == 2 || roundTimes >= 9)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement(74);
                        SaveSystem.SaveLocalAchievement(74);
                    }
                    SteamAchievements.instance.UnlockSteamAchievement(75);
                    SaveSystem.SaveLocalAchievement(75);

                    SteamAchievements.instance.UnlockSteamAchievement(76);
                    SaveSystem.SaveLocalAchievement(76);

                }

                break;
        }
        
    }
    /// <summary>
    /// Starts the guess phase over. StartGuess makes the next Update call InitiateGuess again, and
    /// both counters go back to 0. The figure returns to Figures[0] with the idle trigger, and the
    /// zero scale lets the tween grow it again. Leaving End stops the Next button from being
    /// re-shown each frame, and it returns only after two more wins.
    /// </summary>
    public void ResetGuess()
    {
        gameState = GameState.StartGuess;
        winTimes = 0;
        roundTimes = 0;
        GuessImg.transform.Find("figure").gameObject.GetComponent<SpriteRenderer>().sprite = Figures[winTimes];
        GuessImg.GetComponent<Animator>().ResetTrigger("over");
        GuessImg.GetComponent<Animator>().SetTrigger("idle");
        GuessImg.transform.localScale = Vector3.zero;
        NextButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// Lets other code subscribe to the piece-right event. pieceRight raises it on every
    /// CheckForVictory call, so subscribers are called every Playing frame, not only when a piece
    /// becomes right.
    /// </summary>
    public void registerPieceRightFunc(OnPieceRightCallback func)
    {
        OnPRightListeners += func;
    }
    /// <summary>
    /// Raises the event with PieceRight only when there is a subscriber, since invoking a null
    /// delegate would throw.
    /// </summary>
    void pieceRight()
    {
        if (OnPRightListeners != null)
        {
            var pieceInfo = new EventInfo();
            pieceInfo.EN = EventInfo.EventName.PieceRight;
            OnPRightListeners(pieceInfo);
        }
    }
    /// <summary>
    /// Moves to the next level by rewriting the static LevelName and reloading the current scene.
    /// Awake in the reloaded scene parses the new number, and GameMode keeps its value because it
    /// is static.
    /// </summary>
    public void NextStage()
    {
        NextButton.gameObject.SetActive(false);
        level += 1;
        LevelName = "level-" + level;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
