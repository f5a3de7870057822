/*
 * Runs a tile-matching game as a chain of screens: a main menu, story pictures, four five-minute
 * levels against an AI opponent, a finish picture for each level, an ending and a game-over
 * screen. Each screen is entered through ChangeStates, which disables the one-second timer, calls
 * Clear, stores the new state and then builds that screen's pictures, text, sounds and music.
 * Update sends each frame to the current screen's handler. Most handlers move on with GameState +
 * 1, so the enum order is the play order. During a level, public static fields hold the boards,
 * texts and clock that GameUpdate and the timer callback share.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using Microsoft.DirectX.AudioVideoPlayback;
using Key = Microsoft.DirectX.DirectInput.Key;

namespace ElementalStorm
{
    public class ElementalStormGame : Game
    {
        /// <summary>
        /// The member order matters. MainUpdate, IntroUpdate, LevelFinishUpdate and OnTimedEvent
        /// move on with GameState + 1, so MAIN_SCREEN leads to INTRO, INTRO to EARTH_LEVEL1,
        /// EARTH_LEVEL1 to EARTH_FINISH and EARTH_FINISH to WATER_INTRO, and so on until
        /// FIRE_FINISH leads to FINISH. Inserting or reordering members changes that path. FINISH
        /// and GAME_OVER go back to MAIN_SCREEN by name, and ChangeStates builds nothing for
        /// NUM_SCREENS.
        /// </summary>
        public enum EGameState
        {
            MAIN_SCREEN,
            INTRO,

            EARTH_LEVEL1,
            EARTH_FINISH,
            WATER_INTRO,

            WATER_LEVEL1,
            WATER_FINISH,
            WIND_INTRO,

            WIND_LEVEL1,
            WIND_FINISH,
            FIRE_INTRO,

            FIRE_LEVEL1,
            FIRE_FINISH,

            FINISH,
            GAME_OVER,

            NUM_SCREENS
        }
        public enum EViewType
        {
            MAIN,
            INTRO,
            GAME,
            FINISH
        }
       
        /// <summary>
        /// Serves as the duration of each dragon and Ethan frame. It is also the loop count between
        /// speech changes: GameUpdate swaps lines whenever m_GameLoops is a multiple of 300.
        /// </summary>
        private const int AnimationTime = 300;

        /// <summary>
        /// Both boards are rebuilt by every level in InitializeGameResources. They, like the texts
        /// and sounds below, hold the last level's objects until another level starts.
        /// </summary>
        public static Board PlayerBoard;
        public static Board EnemyBoard;
        public static ElementalCursor ElementalCursor;

        /// <summary>
        /// Set in InitializeResources and then by ChangeStates, which stores it before calling a
        /// builder because the builders read it to choose their picture, the level clock and the
        /// opponent's TriggerTime.
        /// </summary>
        public static EGameState GameState;
        public static EViewType GameView;
        /// The sound clip containing the shoot sound effect
        public static Sound Shoot;
        public static Sound Die;
  
        /// <summary>
        /// Created per level in InitializeGameResources. GameUpdate and OnTimedEvent rewrite their
        /// Text while a level runs.
        /// </summary>
        public static Text2D PlayerScore;
        public static Text2D EnemyScore;
        public static Text2D BestMove;
        public static Text2D BestScore;
        public static Text2D PausedMessage;
        public static Text2D GameTimerText;
        public static Text2D DragonSpeech;
        public static Text2D EthanSpeech;

        /// <summary>
        /// Remaining level time. InitializeGameResources sets it to five minutes and each timer
        /// tick removes one second. GameUpdate stops updating both boards once it reaches zero.
        /// </summary>
        public static System.TimeSpan GameTimer;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread rather than inside Update.
        /// Only InitializeGameResources and unpausing turn it on, and ChangeStates turns it off on
        /// every screen change.
        /// </summary>
        public static System.Timers.Timer PeriodicTimer;
        /// <summary>
        /// One track plays at a time. Each screen builder stops and disposes the previous track
        /// before creating its own, and Update replays the current track whenever it is not
        /// playing, which makes it loop.
        /// </summary>
        public static Music Music;

        /// <summary>
        /// Rebuilt per level. Each plain animation holds one frame of duration 60. Each flashing
        /// one alternates its element's frame with the empty-cell frame, 10 each, and loops. One
        /// Animation object per element is shared by every board sprite showing that element.
        /// </summary>
        public static Animation FirecellAnimation;
        public static Animation WindcellAnimation;
        public static Animation WatercellAnimation;
        public static Animation EarthcellAnimation;
        public static Animation EmptycellAnimation;
        public static Animation FlashingFirecellAnimation;
        public static Animation FlashingWindcellAnimation;
        public static Animation FlashingWatercellAnimation;
        public static Animation FlashingEarthcellAnimation;
        public static Animation FlashingEmptycellAnimation;
        /// <summary>
        /// Main menu labels. MainUpdate swaps these on StartTextSprite and QuitTextSprite to show
        /// which item is highlighted.
        /// </summary>
        public static Animation StartTextAnimation;
        public static Animation StartTextSelectedAnimation;
        public static Animation QuitTextAnimation;
        public static Animation QuitTextSelectedAnimation;

        public static Sprite StartTextSprite;
        public static Sprite QuitTextSprite;
      
        public static List<string> EarthDragonStrings;
        public static List<string> WaterDragonStrings;
        public static List<string> WindDragonStrings;
        public static List<string> FireDragonStrings;
        public static List<string> EthanStrings;
        /// <summary>
        /// Preview cells for upcoming pieces: (665, 435) for the player and (665, 330) for the
        /// opponent.
        /// </summary>
        public static PlayerNextCell PlayerNextPiece;
        public static OpponentNextCell OpponentNextPiece;

        /// <summary>
        /// Both are turned on together, only when DebugMode is true in the constructor. They make
        /// InitializeGameResources create the BestMove and BestScore texts that GameUpdate fills.
        /// </summary>
        public static bool BestMoveEnabled = false;
        public static bool BestScoreEnabled = false;
        /// <summary>
        /// Screen Y of the mouse at the last sample taken in MainUpdate. A value of 0 means no
        /// sample yet, so the first sample yields a move of 0.
        /// </summary>
        public static int PreviousMousePosition = 0;
        /// <summary>
        /// The constructor sets this to false. When true, the constructor enables the best-move
        /// helpers, a level adds a frame-rate display, and GameUpdate searches every blank cell
        /// each frame.
        /// </summary>
        public static bool DebugMode;
        /// <summary>
        /// Toggled with P in GameUpdate. While true, the timer is stopped and neither board
        /// updates. Each new level resets it to false.
        /// </summary>
        public static bool Paused;

        /// <summary>
        /// Drives EnemyBoard. It is rebuilt per level with a TriggerTime chosen by level.
        /// </summary>
        public static AI OpponentAI;
        /// <summary>
        /// True while Start is highlighted on the main menu and false while Quit is. Enter, Space
        /// or a click inside the window acts on whichever is highlighted.
        /// </summary>
        private bool m_StartIsSelected;
        
        private Random m_Random = new Random();
        /// <summary>
        /// Counts Update calls and is never reset, so the 20-loop mouse sampling and the 300-loop
        /// speech changes keep their phase across screens.
        /// </summary>
        private int m_GameLoops;

        /// <summary>
        /// Sets a 60 frame rate, a 1024x768 resolution, the resource folders under the executable's
        /// folder and the debug flags. Because DebugMode is set to false just before the test, the
        /// else branch runs and both helpers start off.
        /// </summary>
        public ElementalStormGame()
        {
            FrameRate = 60;
            // Every full-screen picture is scaled to this size, and (512, 384) is its centre.
            Resolution = new Size(1024, 768);
            PicturesPath = Application.StartupPath + @"\ElementalStormResources\Pictures\";
            MusicPath = Application.StartupPath + @"\ElementalStormResources\Music\";
            SoundPath = Application.StartupPath + @"\ElementalStormResources\Sounds\";
            DebugMode = false;
            Paused = false;

            if (DebugMode)
            {
                BestMoveEnabled = true;
                BestScoreEnabled = true;
            }
            else
            {
                BestMoveEnabled = false;
                BestScoreEnabled = false;
            }
        }

        /// <summary>
        /// Creates the timer before entering the first screen, because ChangeStates writes
        /// PeriodicTimer.Enabled on every call and would fail on a null timer. The dialogue lists
        /// are built here once and survive every later screen change.
        /// </summary>
        public override void InitializeResources()
        {
            GameState = EGameState.MAIN_SCREEN;

            // This single timer is reused by every level; afterwards only Enabled, Start and Stop
            // are used on it.
            PeriodicTimer = new System.Timers.Timer();
            // Hook up the Elapsed event for the timer
            PeriodicTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            // Triggers the event every second
            PeriodicTimer.Interval = 1000;
            // Don't turn the timer on until the game has started
            PeriodicTimer.Enabled = false;

            EarthDragonStrings = new List<string>();
            EarthDragonStrings.Add("I am the wise Earth Dragon Damascus!");
            EarthDragonStrings.Add("The goal is to match tiles.");
            EarthDragonStrings.Add("Matched tiles convert to the next element.");
            EarthDragonStrings.Add("Converted tiles can lead to chaining.");
            EarthDragonStrings.Add("Chaining is when converted tiles match\nadjacent tiles.");
            WaterDragonStrings = new List<string>();
            WaterDragonStrings.Add("I am the Ephemeral Water Dragon\nCylantis!");
            WaterDragonStrings.Add("Nice to meet you.");
            WaterDragonStrings.Add("Let's go play in the water.");
            WaterDragonStrings.Add("Wow! You're quite good this should\nbe interesting.");
            WindDragonStrings = new List<string>();
            WindDragonStrings.Add("I am the honorable Wind Dragon Urgen.");
            WindDragonStrings.Add("Good moves ol' chap.");
            WindDragonStrings.Add("Not bad at all, but I must warn you\nI have been playing since you were a\nbabe.");
            WindDragonStrings.Add("My family line is the oldest of all\nthe elemental dragons.");
            WindDragonStrings.Add("Ahhh, I remember the good ol' days\nbefore the storms.");
            WindDragonStrings.Add("Don't get complacent, I will fight\n\'til the end");
            FireDragonStrings = new List<string>();
            FireDragonStrings.Add("Fear me, I am the mighty\nFire Dragon Firos!");
            FireDragonStrings.Add("Niiiiice to meat you, whahaha.");
            FireDragonStrings.Add("Why are you bothering me.");
            FireDragonStrings.Add("If you lose, I feel obligated to eat you.");
            FireDragonStrings.Add("Your friends with Damascus, aren't you!");
            FireDragonStrings.Add("Damascus CHEATS!!!");
            EthanStrings = new List<string>();
            EthanStrings.Add("Greetings! My name is Ethan.");
            EthanStrings.Add("Ahhh, this is easy.");
            EthanStrings.Add("So I just match tiles to get points.");
            EthanStrings.Add("Chaining seems to give the most points.");
            EthanStrings.Add("Kind dragon, can you please aid my\nvillage.");
            EthanStrings.Add("Such a nice dragon you are.");
            EthanStrings.Add("My little sis' would love you.");
            EthanStrings.Add("I get it!.");
            EthanStrings.Add("My village is quite worried about the\nimpending elemental storms.");

            // Enters the main menu by the same path as every later screen change.
            ChangeStates(GameState);
        }

        /// <summary>
        /// Turns the timer off first, so the countdown never runs on a screen without a level. It
        /// then calls Clear and stores the new state before a builder runs, since the builders read
        /// GameState. OnTimedEvent also calls this, on the timer thread, while it holds m_Lock. A
        /// state with no case, such as NUM_SCREENS, gets nothing built after Clear.
        /// </summary>
        public void ChangeStates(EGameState state)
        {
            PeriodicTimer.Enabled = false;
            Clear();

            GameState = state;

            // The seven story pictures between levels share one builder with INTRO; that builder
            // picks the picture from GameState.
            switch (state)
            {
                case EGameState.MAIN_SCREEN: InitializeMainMenuResources(); break;
                case EGameState.INTRO: InitializeIntroResources(); break;
                case EGameState.EARTH_LEVEL1:
                case EGameState.WATER_LEVEL1:
                case EGameState.WIND_LEVEL1:
                case EGameState.FIRE_LEVEL1:
                    InitializeGameResources(); break;
                case EGameState.EARTH_FINISH:
                case EGameState.WATER_INTRO:
                case EGameState.WATER_FINISH:
                case EGameState.WIND_INTRO:
                case EGameState.WIND_FINISH:
                case EGameState.FIRE_INTRO:
                case EGameState.FIRE_FINISH:
                    InitializeIntroResources(); break;
                case EGameState.FINISH: InitializeFinishResources(); break;
                case EGameState.GAME_OVER: InitializeGameOverResources(); break;
            }
        }

        /// <summary>
        /// Builds the menu: a full-screen background plus Start and Quit sprites at (512, 350) and
        /// (512, 450). Start begins highlighted, matching m_StartIsSelected = true. MainUpdate
        /// later swaps the animations on these two sprites.
        /// </summary>
        public void InitializeMainMenuResources()
        {
            Cursor.Hide();
            m_StartIsSelected = true;
            //Background
            Picture picLogo = new Picture("MainMenu.bmp", Color.FromArgb(0, 255, 0));
            Add(picLogo);
            Frame frmLogo = new Frame(picLogo, 0);
            Animation animLogo = new Animation();
            animLogo.Add(frmLogo);
            Background spLogo = new Background();
            spLogo.Add(animLogo);
            // Centres the picture on the 1024x768 screen, and the scales stretch it to fill the
            // screen. For example, an 800x600 picture would get ScaleX and ScaleY of 1.28.
            spLogo.Position = new Point(512, 384);
            spLogo.ScaleX = (float)Resolution.Width / picLogo.Width;
            spLogo.ScaleY = (float)Resolution.Height / picLogo.Height;
            spLogo.ZOrder = 10;
            Add(spLogo);

            // Both variants of each label are loaded up front, so MainUpdate can move the
            // highlight just by swapping animations.
            Picture picStartText = new Picture("StartText.bmp", Color.FromArgb(0, 255, 0));
            Add(picStartText);
            Frame frmStartText = new Frame(picStartText, 0);
            StartTextAnimation = new Animation();
            StartTextAnimation.Add(frmStartText);

            picStartText = new Picture("StartTextSelected.bmp", Color.FromArgb(0, 255, 0));
            Add(picStartText);
            frmStartText = new Frame(picStartText, 0);
            StartTextSelectedAnimation = new Animation();
            StartTextSelectedAnimation.Add(frmStartText);
            StartTextSprite = new Sprite();
            StartTextSprite.Add(StartTextSelectedAnimation);
            StartTextSprite.Position = new Point(512, 350);
            StartTextSprite.ZOrder = 9;
            Game.Add(StartTextSprite);

            Picture picQuitText = new Picture("QuitTextSelected.bmp", Color.FromArgb(0, 255, 0));
            Add(picQuitText);
            Frame frmQuitText = new Frame(picQuitText, 0);
            QuitTextSelectedAnimation = new Animation();
            QuitTextSelectedAnimation.Add(frmQuitText);

            picQuitText = new Picture("QuitText.bmp", Color.FromArgb(0, 255, 0));
            Add(picQuitText);
            frmQuitText = new Frame(picQuitText, 0);
            QuitTextAnimation = new Animation();
            QuitTextAnimation.Add(frmQuitText);
            QuitTextSprite = new Sprite();
            QuitTextSprite.Add(QuitTextAnimation);
            QuitTextSprite.Position = new Point(512, 450);
            QuitTextSprite.ZOrder = 9;
            Game.Add(QuitTextSprite);

            // music
            if (Music != null)
            {
                // On the first visit there is no track yet. Later visits stop and dispose the
                // track left by the previous screen before replacing it.
                Music.Stop();
                Music.Dispose();
            }
            Music = new Music("Bass Pad 01.wav");
            Music.Play();
        }

        /// <summary>
        /// Picks the story picture for INTRO, which shows the Earth intro, and for each element's
        /// intro or finish state. Every state that ChangeStates sends here has its own case, so the
        /// default is reached only from another caller.
        /// </summary>
        public void InitializeIntroResources()
        {
            Cursor.Hide();
            m_StartIsSelected = true;
            Picture picIntro;
            switch (GameState)
            {
                case EGameState.INTRO:
                    picIntro = new Picture("EarthIntro.bmp", Color.FromArgb(0, 255, 0));
                    break;
                case EGameState.EARTH_FINISH:
                    picIntro = new Picture("EarthFinish.bmp", Color.FromArgb(0, 255, 0));
                    break;
                case EGameState.FIRE_INTRO:
                    picIntro = new Picture("FireIntro.bmp", Color.FromArgb(0, 255, 0));
                    break;
                case EGameState.FIRE_FINISH:
                    picIntro = new Picture("FireFinish.bmp", Color.FromArgb(0, 255, 0));
                    break;
                case EGameState.WATER_INTRO:
                    picIntro = new Picture("WaterIntro.bmp", Color.FromArgb(0, 255, 0));
                    break;
                case EGameState.WATER_FINISH:
                    picIntro = new Picture("WaterFinish.bmp", Color.FromArgb(0, 255, 0));
                    break;
                case EGameState.WIND_INTRO:
                    picIntro = new Picture("WindIntro.bmp", Color.FromArgb(0, 255, 0));
                    break;
                case EGameState.WIND_FINISH:
                    picIntro = new Picture("WindFinish.bmp", Color.FromArgb(0, 255, 0));
                    break;
                default:
                    picIntro = new Picture("MainMenu.bmp", Color.FromArgb(0, 255, 0));
                    ChangeStates(EGameState.MAIN_SCREEN);
                    break;
            }
            
            Add(picIntro);
            Frame frmIntro = new Frame(picIntro, 0);
            Animation animIntro = new Animation();
            animIntro.Add(frmIntro);
            Background spIntro = new Background();
            spIntro.Add(animIntro);
            spIntro.Position = new Point(512, 384);
            spIntro.ScaleX = (float)Resolution.Width / picIntro.Width;
            spIntro.ScaleY = (float)Resolution.Height / picIntro.Height;
            spIntro.ZOrder = 10;
            Add(spIntro);
            if (Music != null)
            {
                Music.Stop();
                Music.Dispose();
                Music = null;
            }
            // The intro and finish pictures and the ending share this track. Levels play
            // music.wav, and the game-over screen has its own track.
            Music = new Music("80s Dance Bass Synth 03.wav");
            Music.Play();
        }

        /// <summary>
        /// Built like the story screens but with no menu selection to reset. GameOverUpdate leaves
        /// it only on Space.
        /// </summary>
        public void InitializeGameOverResources()
        {
            Cursor.Hide();
            Picture picGameOver = new Picture("GameOver.bmp", Color.FromArgb(0, 255, 0));
            Add(picGameOver);
            Frame frmGameOver = new Frame(picGameOver, 0);
            Animation animGameOver = new Animation();
            animGameOver.Add(frmGameOver);
            Background spGameOver = new Background();
            spGameOver.Add(animGameOver);
            spGameOver.Position = new Point(512, 384);
            spGameOver.ScaleX = (float)Resolution.Width / picGameOver.Width;
            spGameOver.ScaleY = (float)Resolution.Height / picGameOver.Height;
            spGameOver.ZOrder = 10;
            Add(spGameOver);
            if (Music != null)
            {
                Music.Stop();
                Music.Dispose();
                Music = null;
            }
            Music = new Music("Middle Eastern Oud 03.wav");
            Music.Play();
        }

        /// <summary>
        /// The ending reached after FIRE_FINISH. FinishUpdate returns from it to the menu.
        /// </summary>
        public void InitializeFinishResources()
        {
            Cursor.Hide();
            m_StartIsSelected = true;

            Picture picStory = new Picture("Ending.bmp", Color.FromArgb(0, 255, 0));
            Add(picStory);
            Frame frmStory = new Frame(picStory, 0);
            Animation animStory = new Animation();
            animStory.Add(frmStory);
            Background spStory = new Background();
            spStory.Add(animStory);
            spStory.Position = new Point(512, 384);
            spStory.ScaleX = (float)Resolution.Width / picStory.Width;
            spStory.ScaleY = (float)Resolution.Height / picStory.Height;
            spStory.ZOrder = 10;
            Add(spStory);
            if (Music != null)
            {
                Music.Stop();
                Music.Dispose();
                Music = null;
            }
            Music = new Music("80s Dance Bass Synth 03.wav");
            Music.Play();
        }

        /// <summary>
        /// Builds the level named by the state ChangeStates just stored: background, cell
        /// animations, side panels, dragon and Ethan sprites, texts, sounds, music, both boards,
        /// the preview cells, the cursor and the opponent. The timer is enabled and Paused cleared
        /// first, so a level left while paused starts running again. Each level case sets a
        /// five-minute clock; the default case leaves GameTimer unchanged.
        /// </summary>
        public void InitializeGameResources()
        {
            Cursor.Hide();
            PeriodicTimer.Enabled = true;
            Paused = false;

            //Background
            Picture picBackGround;
            switch (GameState)
            {
                case EGameState.EARTH_LEVEL1:
                    picBackGround = new Picture("EarthBackground.bmp", Color.FromArgb(0, 255, 0));
                    GameTimer = System.TimeSpan.FromMinutes(5);
                    break;
                case EGameState.WATER_LEVEL1:
                    picBackGround = new Picture("WaterBackground.bmp", Color.FromArgb(0, 255, 0));
                    GameTimer = System.TimeSpan.FromMinutes(5);
                    break;
                case EGameState.WIND_LEVEL1:
                    picBackGround = new Picture("WindBackground.bmp", Color.FromArgb(0, 255, 0));
                    GameTimer = System.TimeSpan.FromMinutes(5);
                    break;
                case EGameState.FIRE_LEVEL1:
                    picBackGround = new Picture("FireBackground.bmp", Color.FromArgb(0, 255, 0));
                    GameTimer = System.TimeSpan.FromMinutes(5);
                    break;
                default:
                    picBackGround = new Picture("GameBackground.bmp", Color.FromArgb(0, 255, 0));
                    break;
            }
            Add(picBackGround);
            Frame frmBackground = new Frame(picBackGround, 0);
            Animation animBackground = new Animation();
            animBackground.Add(frmBackground);
            Background spBackground = new Background();
            spBackground.Add(animBackground);
            spBackground.Position = new Point(512, 384);
            spBackground.ScaleX = (float)Resolution.Width / picBackGround.Width;
            spBackground.ScaleY = (float)Resolution.Height / picBackGround.Height;
            spBackground.ZOrder = 10;
            Add(spBackground);

            Picture picFireCell = new Picture("FireCell.bmp", Color.FromArgb(0, 255, 0));
            Add(picFireCell);
            Picture picEarthCell = new Picture("EarthCell.bmp", Color.FromArgb(0, 255, 0));
            Add(picEarthCell);
            Picture picWaterCell = new Picture("WaterCell.bmp", Color.FromArgb(0, 255, 0));
            Add(picWaterCell);
            Picture picWindCell = new Picture("WindCell.bmp", Color.FromArgb(0, 255, 0));
            Add(picWindCell);
            Picture picEmptyCell = new Picture("EmptyCell.bmp", Color.FromArgb(0, 255, 0));
            Add(picEmptyCell);

            // Normal frames last 60 and flashing frames 10. Each element's normal and flashing
            // frames share one Picture, and frmFlashingEmptyCell is shared by all four flashing
            // animations.
            Frame frmFireCell = new Frame(picFireCell, 60);
            Frame frmEarthCell = new Frame(picEarthCell, 60);
            Frame frmWindCell = new Frame(picWindCell, 60);
            Frame frmWaterCell = new Frame(picWaterCell, 60);
            Frame frmEmptyCell = new Frame(picEmptyCell, 60);

            Frame frmFlashingFireCell = new Frame(picFireCell, 10);
            Frame frmFlashingEarthCell = new Frame(picEarthCell, 10);
            Frame frmFlashingWindCell = new Frame(picWindCell, 10);
            Frame frmFlashingWaterCell = new Frame(picWaterCell, 10);
            Frame frmFlashingEmptyCell = new Frame(picEmptyCell, 10);
            
            Animation animFireCell = new Animation();
            animFireCell.Add(frmFireCell);
            animFireCell.Play();
            FirecellAnimation = animFireCell;
            FlashingFirecellAnimation = new Animation();
            FlashingFirecellAnimation.Add(frmFlashingFireCell);
            FlashingFirecellAnimation.Add(frmFlashingEmptyCell);
            // With Loop set, the flash repeats: the element frame for 10, the empty frame for 10,
            // then the element again.
            FlashingFirecellAnimation.Loop = true;
            FlashingFirecellAnimation.Play();

            Animation animWindCell = new Animation();
            animWindCell.Add(frmWindCell);
            animWindCell.Play();
            WindcellAnimation = animWindCell;
            FlashingWindcellAnimation = new Animation();
            FlashingWindcellAnimation.Add(frmFlashingWindCell);
            FlashingWindcellAnimation.Add(frmFlashingEmptyCell);
            FlashingWindcellAnimation.Loop = true;
            FlashingWindcellAnimation.Play();

            Animation animWaterCell = new Animation();
            animWaterCell.Add(frmWaterCell);
            animWaterCell.Play();
            WatercellAnimation = animWaterCell;
            FlashingWatercellAnimation = new Animation();
            FlashingWatercellAnimation.Add(frmFlashingWaterCell);
            FlashingWatercellAnimation.Add(frmFlashingEmptyCell);
            FlashingWatercellAnimation.Loop = true;
            FlashingWatercellAnimation.Play();

            Animation animEarthCell = new Animation();
            animEarthCell.Add(frmEarthCell);
            animEarthCell.Play();
            EarthcellAnimation = animEarthCell;
            FlashingEarthcellAnimation = new Animation();
            FlashingEarthcellAnimation.Add(frmFlashingEarthCell);
            FlashingEarthcellAnimation.Add(frmFlashingEmptyCell);
            FlashingEarthcellAnimation.Loop = true;
            FlashingEarthcellAnimation.Play();

            Animation animEmptyCell = new Animation();
            animEmptyCell.Add(frmEmptyCell);
            animEmptyCell.Play();
            EmptycellAnimation = animEmptyCell;

            Picture picChainOrder = new Picture("ChainOrder.bmp", Color.FromArgb(0, 255, 0));
            Add(picChainOrder);
            Frame frmChainOrder = new Frame(picChainOrder, 0);
            Animation animChainOrder = new Animation();
            animChainOrder.Add(frmChainOrder);
            Sprite spChainOrder = new Sprite();
            spChainOrder.Add(animChainOrder);
            spChainOrder.Position = new Point(850, 380);
            spChainOrder.ZOrder = 9;
            Add(spChainOrder);

            // One animation drives two window sprites. One sits at y 190 for the dragon drawn at y
            // 143, and one at y 575 for Ethan at y 525. The speech texts are placed at y 265 and
            // 650.
            Picture picCharacterWindow = new Picture("CharacterWindow.bmp", Color.FromArgb(0, 255, 0));
            Add(picCharacterWindow);
            Frame frmCharacterWindow = new Frame(picCharacterWindow, 0);
            Animation animCharacterWindow = new Animation();
            animCharacterWindow.Add(frmCharacterWindow);
            Sprite spCharacterWindow = new Sprite();
            spCharacterWindow.Add(animCharacterWindow);
            spCharacterWindow.Position = new Point(850, 190);
            spCharacterWindow.ZOrder = 9;
            Add(spCharacterWindow);
            spCharacterWindow = new Sprite();
            spCharacterWindow.Add(animCharacterWindow);
            spCharacterWindow.Position = new Point(850, 575);
            spCharacterWindow.ZOrder = 9;
            Add(spCharacterWindow);

            // Stays empty for a state that none of the cases below matches.
            string dragonSpeech = "";
            switch (GameState)
            {
                case EGameState.EARTH_LEVEL1:
                    // Each dragon loops four frames in the order picture 1, 2, 1, 3. The first
                    // frame is added twice, so it shows twice per cycle, and every frame lasts
                    // AnimationTime.
                    Picture picEarthDragon1 = new Picture("EarthDragon1.bmp", Color.FromArgb(0, 255, 0));
                    Add(picEarthDragon1);
                    Frame frmEarthDragon1 = new Frame(picEarthDragon1, AnimationTime);
                    Animation animEarthDragon = new Animation();
                    animEarthDragon.Add(frmEarthDragon1);
                    picEarthDragon1 = new Picture("EarthDragon2.bmp", Color.FromArgb(0, 255, 0));
                    Add(picEarthDragon1);
                    Frame frmEarthDragon2 = new Frame(picEarthDragon1, AnimationTime);
                    animEarthDragon.Add(frmEarthDragon2);
                    animEarthDragon.Add(frmEarthDragon1);
                    picEarthDragon1 = new Picture("EarthDragon3.bmp", Color.FromArgb(0, 255, 0));
                    Add(picEarthDragon1);
                    frmEarthDragon2 = new Frame(picEarthDragon1, AnimationTime);
                    animEarthDragon.Add(frmEarthDragon2);
                    animEarthDragon.Loop = true;
                    animEarthDragon.Play();
                    Sprite spEarthDragon = new Sprite();
                    spEarthDragon.Add(animEarthDragon);
                    spEarthDragon.Position = new Point(850, 143);
                    Add(spEarthDragon);
                    dragonSpeech = EarthDragonStrings[0];
                    break;
                case EGameState.FIRE_LEVEL1:
                    Picture picFireDragon1 = new Picture("FireDragon1.bmp", Color.FromArgb(0, 255, 0));
                    Add(picFireDragon1);
                    Frame frmFireDragon1 = new Frame(picFireDragon1, AnimationTime);
                    Animation animFireDragon = new Animation();
                    animFireDragon.Add(frmFireDragon1);
                    picFireDragon1 = new Picture("FireDragon2.bmp", Color.FromArgb(0, 255, 0));
                    Add(picFireDragon1);
                    Frame frmFireDragon2 = new Frame(picFireDragon1, AnimationTime);
                    animFireDragon.Add(frmFireDragon2);
                    animFireDragon.Add(frmFireDragon1);
                    picFireDragon1 = new Picture("FireDragon3.bmp", Color.FromArgb(0, 255, 0));
                    Add(picFireDragon1);
                    frmFireDragon2 = new Frame(picFireDragon1, AnimationTime);
                    animFireDragon.Add(frmFireDragon2);
                    animFireDragon.Loop = true;
                    animFireDragon.Play();
                    Sprite spFireDragon = new Sprite();
                    spFireDragon.Add(animFireDragon);
                    spFireDragon.Position = new Point(850, 143);
                    Add(spFireDragon);
                    dragonSpeech = FireDragonStrings[0];
                    break;
                case EGameState.WATER_LEVEL1:
                    Picture picWaterDragon1 = new Picture("WaterDragon1.bmp", Color.FromArgb(0, 255, 0));
                    Add(picWaterDragon1);
                    Frame frmWaterDragon1 = new Frame(picWaterDragon1, AnimationTime);
                    Animation animWaterDragon = new Animation();
                    animWaterDragon.Add(frmWaterDragon1);
                    picWaterDragon1 = new Picture("WaterDragon2.bmp", Color.FromArgb(0, 255, 0));
                    Add(picWaterDragon1);
                    Frame frmWaterDragon2 = new Frame(picWaterDragon1, AnimationTime);
                    animWaterDragon.Add(frmWaterDragon2);
                    animWaterDragon.Add(frmWaterDragon1);
                    picWaterDragon1 = new Picture("waterDragon3.bmp", Color.FromArgb(0, 255, 0));
                    Add(picWaterDragon1);
                    frmWaterDragon2 = new Frame(picWaterDragon1, AnimationTime);
                    animWaterDragon.Add(frmWaterDragon2);
                    animWaterDragon.Loop = true;
                    animWaterDragon.Play();
                    Sprite spWaterDragon = new Sprite();
                    spWaterDragon.Add(animWaterDragon);
                    spWaterDragon.Position = new Point(850, 143);
                    Add(spWaterDragon);
                    dragonSpeech = WaterDragonStrings[0];
                    break;
                case EGameState.WIND_LEVEL1:
                    Picture picWindDragon1 = new Picture("WindDragon1.bmp", Color.FromArgb(0, 255, 0));
                    Add(picWindDragon1);
                    Frame frmWindDragon1 = new Frame(picWindDragon1, AnimationTime);
                    Animation animWindDragon = new Animation();
                    animWindDragon.Add(frmWindDragon1);
                    picWindDragon1 = new Picture("WindDragon2.bmp", Color.FromArgb(0, 255, 0));
                    Add(picWindDragon1);
                    Frame frmWindDragon2 = new Frame(picWindDragon1, AnimationTime);
                    animWindDragon.Add(frmWindDragon2);
                    animWindDragon.Add(frmWindDragon1);
                    picWindDragon1 = new Picture("WindDragon3.bmp", Color.FromArgb(0, 255, 0));
                    Add(picWindDragon1);
                    frmWindDragon2 = new Frame(picWindDragon1, AnimationTime);
                    animWindDragon.Add(frmWindDragon2);
                    animWindDragon.Loop = true;
                    animWindDragon.Play();
                    Sprite spWindDragon = new Sprite();
                    spWindDragon.Add(animWindDragon);
                    spWindDragon.Position = new Point(850, 143);
                    Add(spWindDragon);
                    dragonSpeech = WindDragonStrings[0];
                    break;
            }
            // Ethan appears in every level, using the same 1, 2, 1, 3 frame pattern, at (850,
            // 525).
            Picture picEthan1 = new Picture("Ethan1.bmp", Color.FromArgb(0, 255, 0));
            Add(picEthan1);
            Frame frmEthan1 = new Frame(picEthan1, AnimationTime);
            Animation animEthan = new Animation();
            animEthan.Add(frmEthan1);
            picEthan1 = new Picture("Ethan2.bmp", Color.FromArgb(0, 255, 0));
            Add(picEthan1);
            Frame frmEthan2 = new Frame(picEthan1, AnimationTime);
            animEthan.Add(frmEthan2);
            animEthan.Add(frmEthan1);
            picEthan1 = new Picture("Ethan3.bmp", Color.FromArgb(0, 255, 0));
            Add(picEthan1);
            frmEthan2 = new Frame(picEthan1, AnimationTime);
            animEthan.Add(frmEthan2);
            animEthan.Loop = true;
            animEthan.Play();
            Sprite spEthan = new Sprite();
            spEthan.Add(animEthan);
            spEthan.Position = new Point(850, 525);
            Add(spEthan);

            // Fonts are registered with Add like pictures. Size 10 is used for speech, 14 for
            // scores and debug text, 30 for the clock and 60 for the pause message.
            Font font10 = new Font("Arial", 10, FontStyle.Regular);
            Add(font10);
            Font font14 = new Font("Arial", 14, FontStyle.Regular);
            Add(font14);
            Font font30 = new Font("Arial", 30, FontStyle.Regular);
            Add(font30);
            Font font60 = new Font("Arial", 60, FontStyle.Regular);
            Add(font60);

            if (DebugMode)
            {
                // Create and add the framerate display toward the bottom of the game window
                FrameRate fps = new FrameRate(font14);
                Add(fps);
            }

            // Both score labels sit between the enemy board, whose top-left is (10, 10), and the
            // player board, whose top-left is (10, 400): EnemyScore at y 355 and PlayerScore at y
            // 390.
            PlayerScore = new Text2D(font14);
            PlayerScore.Text = "Player: 0";
            PlayerScore.Position = new Point(30, 390);
            PlayerScore.Color = Color.Green;
            Add(PlayerScore);

            DragonSpeech = new Text2D(font10);
            DragonSpeech.Position = new Point(710, 265);
            DragonSpeech.Text = dragonSpeech;
            Add(DragonSpeech);

            EthanSpeech = new Text2D(font10);
            EthanSpeech.Position = new Point(710, 650);
            EthanSpeech.Text = EthanStrings[1];
            Add(EthanSpeech);
            
            // Created only when the debug helpers are on. GameUpdate rewrites them every frame
            // while DebugMode is on.
            if (BestMoveEnabled)
            {
                BestMove = new Text2D(font14);
                BestMove.Text = "Best Move: row:0 column:0";
                BestMove.Position = new Point(700, 700);
                BestMove.Color = Color.Black;
                Add(BestMove);
            }

            if (BestMoveEnabled)
            {
                BestScore = new Text2D(font14);
                BestScore.Text = "Best Score: 0";
                BestScore.Position = new Point(700, 720);
                BestScore.Color = Color.Black;
                Add(BestScore);
            }

            EnemyScore = new Text2D(font14);
            EnemyScore.Text = "Enemy: 0";
            EnemyScore.Position = new Point(30, 355);
            EnemyScore.Color = Color.Red;
            Add(EnemyScore);

            GameTimerText = new Text2D(font30);
            // Shows minutes and zero-padded seconds: five minutes displays "5:00" and 65 seconds
            // displays "1:05". OnTimedEvent uses the same format.
            GameTimerText.Text = GameTimer.Minutes.ToString() + ":" + GameTimer.Seconds.ToString().PadLeft(2, '0');
            GameTimerText.Position = new Point(300, 357);
            GameTimerText.Color = Color.Black;
            Game.Add(GameTimerText);

            // No text is assigned at first. GameUpdate sets it to "PAUSED" or empty when P is
            // pressed.
            PausedMessage = new Text2D(font60);
            PausedMessage.Position = new Point(150, 500);
            PausedMessage.Color = Color.Black;
            Game.Add(PausedMessage);

            Shoot = new Sound("Shoot.wav");
            Game.Add(Shoot);

            Die = new Sound("Die.wav");
            Game.Add(Die);

            if (Music != null)
            {
                Music.Stop();
                Music.Dispose();
                Music = null;
            }
            Music = new Music("music.wav");
            Music.Play();

            // Gives each cell a new sprite showing its current element. Sprites sit on a 47-pixel
            // grid offset 36 pixels from TopLeft, and each is tagged with its flat index row *
            // m_Columns + col. On the player board, row 0 col 0 lands at (46, 436) and row 1 col 2
            // at (10 + 36 + 94, 400 + 36 + 47) = (140, 483). The four element cases differ only in
            // their animation; BLANK and any other value get the empty animation.
            PlayerBoard = new Board(7, 13);
            PlayerBoard.TopLeft = new Point(10, 400);
            for (int row = 0; row < PlayerBoard.Rows; row++)
            {
                for (int col = 0; col < PlayerBoard.Columns; col++)
                {
                    switch (PlayerBoard.GetCellStatus(row, col))
                    {
                        case EElement.EARTH:
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite = new PlayerPiece();
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Add(animEarthCell);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Position = new Point(PlayerBoard.TopLeft.X + 36 + col * 47, PlayerBoard.TopLeft.Y + 36 + row * 47);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.m_Index = row * PlayerBoard.m_Columns + col;
                            Game.Add(PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite);
                            break;
                        case EElement.FIRE:
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite = new PlayerPiece();
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Add(animFireCell);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Position = new Point(PlayerBoard.TopLeft.X + 36 + col * 47, PlayerBoard.TopLeft.Y + 36 + row * 47);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.m_Index = row * PlayerBoard.m_Columns + col;
                            Game.Add(PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite);
                            break;
                        case EElement.WATER:
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite = new PlayerPiece();
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Add(animWaterCell);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Position = new Point(PlayerBoard.TopLeft.X + 36 + col * 47, PlayerBoard.TopLeft.Y + 36 + row * 47);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.m_Index = row * PlayerBoard.m_Columns + col;
                            Game.Add(PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite);
                            break;
                        case EElement.WIND:
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite = new PlayerPiece();
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Add(animWindCell);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Position = new Point(PlayerBoard.TopLeft.X + 36 + col * 47, PlayerBoard.TopLeft.Y + 36 + row * 47);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.m_Index = row * PlayerBoard.m_Columns + col;
                            Game.Add(PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite);
                            break;
                        default:
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite = new PlayerPiece();
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Add(animEmptyCell);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.Position = new Point(PlayerBoard.TopLeft.X + 36 + col * 47, PlayerBoard.TopLeft.Y + 36 + row * 47);
                            PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite.m_Index = row * PlayerBoard.m_Columns + col;
                            Game.Add(PlayerBoard.m_Cells[row * PlayerBoard.m_Columns + col].m_Sprite);
                            break;
                    }
                }
            }

            // Same layout for the opponent, using EnemyPiece sprites and TopLeft (10, 10), so its
            // row 0 col 0 sits at (46, 46).
            EnemyBoard = new Board(7, 13);
            EnemyBoard.TopLeft = new Point(10, 10);
            for (int row = 0; row < EnemyBoard.Rows; row++)
            {
                for (int col = 0; col < EnemyBoard.Columns; col++)
                {
                    switch (EnemyBoard.GetCellStatus(row, col))
                    {
                        case EElement.EARTH:
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite = new EnemyPiece();
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Add(animEarthCell);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Position = new Point(EnemyBoard.TopLeft.X + 36 + col * 47, EnemyBoard.TopLeft.Y + 36 + row * 47);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.m_Index = row * EnemyBoard.m_Columns + col;
                            Game.Add(EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite);
                            break;
                        case EElement.FIRE:
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite = new EnemyPiece();
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Add(animFireCell);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Position = new Point(EnemyBoard.TopLeft.X + 36 + col * 47, EnemyBoard.TopLeft.Y + 36 + row * 47);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.m_Index = row * EnemyBoard.m_Columns + col;
                            Game.Add(EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite);
                            break;
                        case EElement.WATER:
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite = new EnemyPiece();
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Add(animWaterCell);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Position = new Point(EnemyBoard.TopLeft.X + 36 + col * 47, EnemyBoard.TopLeft.Y + 36 + row * 47);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.m_Index = row * EnemyBoard.m_Columns + col;
                            Game.Add(EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite);
                            break;
                        case EElement.WIND:
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite = new EnemyPiece();
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Add(animWindCell);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Position = new Point(EnemyBoard.TopLeft.X + 36 + col * 47, EnemyBoard.TopLeft.Y + 36 + row * 47);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.m_Index = row * EnemyBoard.m_Columns + col;
                            Game.Add(EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite);
                            break;
                        default:
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite = new EnemyPiece();
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Add(animEmptyCell);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.Position = new Point(EnemyBoard.TopLeft.X + 36 + col * 47, EnemyBoard.TopLeft.Y + 36 + row * 47);
                            EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite.m_Index = row * EnemyBoard.m_Columns + col;
                            Game.Add(EnemyBoard.m_Cells[row * EnemyBoard.m_Columns + col].m_Sprite);
                            break;
                    }
                }
            }

            PlayerNextPiece = new PlayerNextCell(new Point(665, 435));
            OpponentNextPiece = new OpponentNextCell(new Point(665, 330));

            // The first element taken from the player's preview goes into the cursor's cell and is
            // also handed to the opponent's AI below, so both sides start with the same element.
            EElement nextState = PlayerNextPiece.Get();
            BoardCell cellCursor = new BoardCell(nextState);
            // The cursor starts at the system cursor's screen position, at half scale, with ZOrder
            // -10, the lowest value set in this file.
            ElementalCursor cursor = new ElementalCursor();
            cursor.Add(animFireCell);
            cursor.Position = System.Windows.Forms.Cursor.Position;
            cursor.m_Cell = cellCursor;
            cursor.ZOrder = -10;
            cursor.ScaleX = 0.5f;
            cursor.ScaleY = 0.5f;
            Game.Add(cursor);
            ElementalCursor = cursor;

            OpponentAI = new AI(EnemyBoard);
            OpponentAI.AddPiece(nextState);
            // TriggerTime is 100 for Earth, 80 for Water, 60 for Wind and 40 for Fire, falling in
            // play order. Initialize is called only after it is set.
            switch (GameState)
            {
                case EGameState.EARTH_LEVEL1: OpponentAI.TriggerTime = 100; break;
                case EGameState.FIRE_LEVEL1: OpponentAI.TriggerTime = 40; break;
                case EGameState.WATER_LEVEL1: OpponentAI.TriggerTime = 80; break;
                case EGameState.WIND_LEVEL1: OpponentAI.TriggerTime = 60; break;
            }
            OpponentAI.Initialize();
        }

        /// <summary>
        /// Each frame counts the loop, handles the global keys, runs the current screen's handler
        /// and restarts music that has stopped. Q quits from any screen, and Escape rebuilds the
        /// main menu from any screen, the menu included. Because these keys are checked first, the
        /// handler already sees the new state in the same frame.
        /// </summary>
        public override void Update()
        {
            m_GameLoops++;

            if (Keyboard.IsTriggered(Key.Q))
                Game.Quit();

            if (Keyboard.IsTriggered(Key.Escape))
                ChangeStates(EGameState.MAIN_SCREEN);
            
            switch (GameState)
            {
                case EGameState.MAIN_SCREEN: MainUpdate(); break;
                case EGameState.INTRO:
                case EGameState.WATER_INTRO:
                case EGameState.WIND_INTRO:
                case EGameState.FIRE_INTRO: IntroUpdate(); break;
                case EGameState.EARTH_LEVEL1:
                case EGameState.WATER_LEVEL1:
                case EGameState.WIND_LEVEL1:
                case EGameState.FIRE_LEVEL1: GameUpdate(); break;
                case EGameState.EARTH_FINISH:
                case EGameState.WATER_FINISH:
                case EGameState.WIND_FINISH:
                case EGameState.FIRE_FINISH: LevelFinishUpdate(); break;
                case EGameState.FINISH: FinishUpdate(); break;
                case EGameState.GAME_OVER: GameOverUpdate(); break;
            }

            // Replays a finished track so each screen's music loops. The Disposed check skips a
            // track that was disposed but not replaced.
            if ((Music != null) && !Music.Disposed && (Music.IsPlaying == false))
                Music.Play();
        }

        /// <summary>
        /// The mouse is sampled only every 20th loop, and the movement between samples must exceed
        /// 50 pixels to count. move = previous - current, and screen Y grows downward. So moving
        /// the mouse from y 400 to y 460 gives -60 and selects Quit, while moving it up more than
        /// 50 selects Start. On other frames move stays 0.
        /// </summary>
        private void MainUpdate()
        {
            int mouseY;
            int move = 0;
            bool bClicked = false;

            if ((m_GameLoops % 20) == 0)
            {
                mouseY = Control.MousePosition.Y;
                if (PreviousMousePosition == 0)
                    PreviousMousePosition = mouseY;
                move = PreviousMousePosition - mouseY;
                PreviousMousePosition = mouseY;
            }

            // A left click counts only if its screen position lies inside the rectangle that
            // starts at Game.Position and spans the resolution, edges included. Anywhere in that
            // area confirms, not just on the labels. For example, with the game at (100, 50), x
            // must fall in 100 to 1124 and y in 50 to 818.
            if (Mouse.IsClicked(Mouse.DIMouseButtons.Left))
            {
                Point GamePos = Game.Position;
                Point pos = Control.MousePosition;
                Size res = Game.Resolution;

                if (pos.X >= GamePos.X &&
                    pos.Y >= GamePos.Y &&
                    pos.X <= (GamePos.X + res.Width) &&
                    pos.Y <= (GamePos.Y + res.Height))
                    bClicked = true;
            }

            if (Keyboard.IsTriggered(Key.DownArrow) || ((move < -50)))
            {
                StartTextSprite.Clear();
                StartTextSprite.Add(StartTextAnimation);
                QuitTextSprite.Clear();
                QuitTextSprite.Add(QuitTextSelectedAnimation);
                m_StartIsSelected = false;
            }
            // If down and up both fire in one frame, this branch runs second, so Start wins.
            if (Keyboard.IsTriggered(Key.UpArrow) || ((move > 50)))
            {
                StartTextSprite.Clear();
                StartTextSprite.Add(StartTextSelectedAnimation);
                QuitTextSprite.Clear();
                QuitTextSprite.Add(QuitTextAnimation);

                m_StartIsSelected = true;
            }
            if (Keyboard.IsTriggered(Key.Return) ||
                 Keyboard.IsTriggered(Key.Space) || bClicked)
            {
                if (m_StartIsSelected == true)
                {
                    // From the menu this is MAIN_SCREEN + 1, which is INTRO.
                    ChangeStates(GameState + 1);
                    return;
                }
                else
                {
                    Game.Quit();
                }
            }
        }

        /// <summary>
        /// Uses IsTriggered, as the other story screens do, so the Space press that left the Fire
        /// finish screen does not also leave the ending.
        /// </summary>
        private void FinishUpdate(){
            // Accepts Return as well as Space, while the intro, level-finish and game-over screens
            // accept Space only.
            if (Keyboard.IsTriggered(Key.Space) || Keyboard.IsTriggered(Key.Return))
            {
                ChangeStates(EGameState.MAIN_SCREEN);
            }
        }

        /// <summary>
        /// Runs each frame during a level: the optional best-move search, periodic speech changes
        /// and the pause toggle, then the board and AI updates while time remains and the game is
        /// not paused.
        /// </summary>
        private void GameUpdate()
        {
            if (DebugMode)
            {
                int bestScore = 0;
                int tempScore;
                int iBestMove = 0;
                // Tries the cursor's element on each blank cell by flat index and keeps the
                // highest score. Because the test is strictly greater, ties keep the earlier cell.
                // If no cell scores above 0, the report points at the first cell.
                for (int index = 0; index < PlayerBoard.Rows * PlayerBoard.Columns; index++)
                {
                    if (PlayerBoard.GetCellStatus(index) == EElement.BLANK)
                    {
                        tempScore = ElementObj.GetScore(index, ElementalCursor.m_Cell.State, PlayerBoard);
                        if (tempScore > bestScore)
                        {
                            bestScore = tempScore;
                            iBestMove = index;
                        }
                    }
                }

                // Converts the flat index to a 1-based row and column. With 13 columns, index 20
                // gives row 20 / 13 + 1 = 2 and column 20 % 13 + 1 = 8.
                if (BestMoveEnabled)
                    BestMove.Text = "Best Move: row:" + ((iBestMove / PlayerBoard.Columns) + 1).ToString() + " column:" + ((iBestMove % PlayerBoard.Columns) + 1).ToString();

                if (BestScoreEnabled)
                    BestScore.Text = "Best Score = " + bestScore.ToString();
            }

            // Runs every 300th loop regardless of pause or clock, so speech keeps changing while
            // paused and after time runs out. A new Random seeded from the system clock is made
            // each time, and both picks come from that one instance.
            if ((m_GameLoops % AnimationTime) == 0)
            {
                List<string> speechStrings = new List<string>();

                switch (GameState)
                {
                    case EGameState.EARTH_LEVEL1: 
                        speechStrings = EarthDragonStrings;
                        break;
                    case EGameState.FIRE_LEVEL1: 
                        speechStrings = FireDragonStrings; break;
                    case EGameState.WATER_LEVEL1: 
                        speechStrings = WaterDragonStrings; break;
                    case EGameState.WIND_LEVEL1: 
                        speechStrings = WindDragonStrings; break;
                }

                Random rand = new Random();
                int line = rand.Next(speechStrings.Count);
                DragonSpeech.Text = speechStrings[line];
                line = rand.Next(EthanStrings.Count);
                EthanSpeech.Text = EthanStrings[line];
            }

            // Pause the game
            if (Keyboard.IsTriggered(Key.P))
            {
                // Stopping the timer freezes GameTimer, since only OnTimedEvent reduces it. Start
                // resumes the countdown from where it stopped.
                Paused = !Paused;
                if (Paused)
                {
                    PeriodicTimer.Stop();
                    PausedMessage.Text = "PAUSED";
                }
                else
                {
                    PeriodicTimer.Start();
                    PausedMessage.Text = "";
                }
            }

            // Once GameTimer reaches zero, both boards stop here until the next tick changes the
            // screen. Within a frame, the player board and its score update first, then the AI,
            // then the enemy board and its score.
            if ((GameTimer.TotalSeconds > 0) && (!Paused))
            {
                PlayerBoard.Update();
                PlayerScore.Text = "Player: " + PlayerBoard.Score.ToString();
                OpponentAI.Update();
                EnemyBoard.Update();
                EnemyScore.Text = "Enemy: " + EnemyBoard.Score.ToString();
            }
        }

        /// <summary>
        /// Space moves from each intro to its level: INTRO to EARTH_LEVEL1, WATER_INTRO to
        /// WATER_LEVEL1, and likewise for Wind and Fire.
        /// </summary>
        private void IntroUpdate()
        {
            if (Keyboard.IsTriggered(Key.Space))
            {
                ChangeStates(GameState + 1);
            }
        }

        /// <summary>
        /// Space moves from a finish picture to the next element's intro, such as EARTH_FINISH to
        /// WATER_INTRO, and from FIRE_FINISH to FINISH.
        /// </summary>
        private void LevelFinishUpdate()
        {
            if (Keyboard.IsTriggered(Key.Space))
            {
                ChangeStates(GameState + 1);
            }
        }

        /// <summary>
        /// GAME_OVER + 1 would be NUM_SCREENS, so this screen returns to the menu by name.
        /// </summary>
        private void GameOverUpdate()
        {
            if (Keyboard.IsTriggered(Key.Space))
            {
                ChangeStates(EGameState.MAIN_SCREEN);
            }
        }
        /// <summary>
        /// Runs on the timer thread once a second, under the frame lock so that no frame runs while
        /// it changes the screen. It counts down while time remains. On the first tick at zero, the
        /// player advances to the level's FINISH state (the state value plus 1) only with a strictly
        /// higher score; a tie or a lower score leads to GAME_OVER.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            lock (m_Lock)
            {
                // Starting from 5:00, 300 ticks bring the clock to 0:00, and the 301st tick, about
                // a second later, takes the else branch. ChangeStates then disables the timer, so
                // no ticks arrive until the next level enables it.
                if (GameTimer.TotalSeconds > 0)
                {
                    // Decrement the high score countdown
                    GameTimer -= TimeSpan.FromSeconds(1);
                    GameTimerText.Text = GameTimer.Minutes.ToString() + ":" + GameTimer.Seconds.ToString().PadLeft(2,'0');
                }
                else
                {
                    if (PlayerBoard.Score > EnemyBoard.Score)
                    {
                        // From a level, + 1 is that element's finish state, such as EARTH_LEVEL1
                        // to EARTH_FINISH.
                        ChangeStates(GameState + 1);
                    }
                    else
                    {
                        ChangeStates(EGameState.GAME_OVER);
                    }
                }
            }
        }
    }
}
