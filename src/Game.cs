/*
 * Runs the game's frame loop on one window and holds the Direct3D, DirectSound and DirectInput
 * devices, the static lists of what each frame updates and draws, and the game's on-screen pieces.
 * Start builds the devices. RunFrame then reads Keyboard and Mouse, calls the subclass Update and
 * each added Sprite and Text2D, and draws them, all under m_Lock. Board pieces, the cursor and the
 * next-element queues read ElementalStormGame's static board, animations and timer. They also read
 * the mouse, made relative to the window through Game.Position. Sound loads from the static paths
 * on the devices, so it needs Start to have run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;
using Microsoft.DirectX.DirectSound;
using System.Windows.Forms;

namespace ElementalStorm
{
    /// <summary>
    /// Base of the game: Run makes the window and the DirectX devices on it, calls
    /// InitializeResources, then runs FrameRate frames a second until Quit or the window closes.
    /// A frame reads the input, calls Update, updates every sprite and text handed to Add and
    /// draws them.
    /// </summary>
    public class Game
    {
        // Member vars
        public static Microsoft.DirectX.Direct3D.Device Device;
        /// <summary>
        /// Created by Start; a Sound can only be made after that.
        /// </summary>
        public static Microsoft.DirectX.DirectSound.Device DSDevice;
        /// <summary>
        /// Keyboard device read by Keyboard.Update each frame; DIMouse is read by Mouse the same
        /// way.
        /// </summary>
        public static Microsoft.DirectX.DirectInput.Device DIDevice;
        public static Microsoft.DirectX.DirectInput.Device DIMouse;
        /// <summary>
        /// Screen position of the window's drawing area, refreshed every frame.
        /// </summary>
        public static Point Position;
        /// <summary>
        /// Client size of the window made by Start, so it must be set before Run.
        /// </summary>
        public static Size Resolution;
        /// <summary>
        /// Each path is joined to a file name by plain concatenation, so it needs its own trailing
        /// separator.
        /// </summary>
        public static string PicturesPath;
        public static string MusicPath;
        public static string SoundPath;
        /// <summary>
        /// Frames per second that Run aims for. It is an integer divisor there, so zero throws
        /// DivideByZeroException on the first frame.
        /// </summary>
        public int FrameRate;

        /// <summary>
        /// Held over each frame and inside Add and Clear, and by a subclass over work on another
        /// thread, such as the countdown's timer, that may change the screen.
        /// </summary>
        protected static object m_Lock = new object();
        /// <summary>
        /// Static, so these lists are shared by the whole program and keep their contents between
        /// screens until Clear.
        /// </summary>
        private static List<IDisposable> m_Resources = new List<IDisposable>();
        private static List<Sprite> m_Sprites = new List<Sprite>();
        private static List<Text2D> m_Texts = new List<Text2D>();
        /// <summary>
        /// Static like the lists; Start resets it to false, so Run can start again after a Quit.
        /// </summary>
        private static bool m_Quit;
        private Form m_Window;
        /// <summary>
        /// A single batch draws all sprites each frame; it is created on Device in Start.
        /// </summary>
        private Microsoft.DirectX.Direct3D.Sprite m_SpriteBatch;

        /// <summary>
        /// Called once at the end of Start, after every device exists, so overrides can load
        /// pictures and sounds and hand them to Add.
        /// </summary>
        public virtual void InitializeResources()
        {
        }

        /// <summary>
        /// Called once per frame inside the lock, after input is read and before any sprite or text
        /// is updated.
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Pictures, sounds and fonts of the current screen, disposed by Clear.
        /// </summary>
        public static void Add(IDisposable resource)
        {
            lock (m_Lock)
            {
                m_Resources.Add(resource);
            }
        }
        public static void Add(Sprite sprite)
        {
            lock (m_Lock)
            {
                m_Sprites.Add(sprite);
            }
        }
        public static void Add(Text2D text)
        {
            lock (m_Lock)
            {
                m_Texts.Add(text);
            }
        }

        /// <summary>
        /// Disposes every added resource and forgets every sprite and text in one locked step, so
        /// no frame draws a half-cleared screen. The sprites and texts themselves are not disposed.
        /// </summary>
        public static void Clear()
        {
            lock (m_Lock)
            {
                foreach (IDisposable resource in m_Resources)
                {
                    resource.Dispose();
                }
                m_Resources.Clear();
                m_Sprites.Clear();
                m_Texts.Clear();
            }
        }

        /// <summary>
        /// Ends the game loop after the current frame and closes the window.
        /// </summary>
        public static void Quit()
        {
            // Only sets a flag; RunFrame finishes the frame it is in before reading it.
            m_Quit = true;
        }

        public void Run()
        {
            Start();
            // Frame n is due n * 1000 / FrameRate ms after the start. With FrameRate 50, frame 3
            // is due at 60 ms; if 45 ms have passed, the loop sleeps 15. When frames run late, the
            // sleep is skipped, so the loop catches up instead of drifting.
            Stopwatch clock = Stopwatch.StartNew();
            for (long frames = 1; RunFrame(); frames++)
            {
                // No Application.Run loop exists, so window messages are pumped here. Without this
                // the window would not repaint, react or close, and Created would never turn
                // false.
                Application.DoEvents();
                long wait = frames * 1000 / FrameRate - clock.ElapsedMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
            }
        }

        public void Start()
        {
            m_Quit = false;
            // The window must exist and be shown before the devices are made, since each device is
            // bound to it.
            m_Window = new Form();
            m_Window.ClientSize = Resolution;
            m_Window.Show();

            PresentParameters presentParams = new PresentParameters();
            // Windowed, and the back buffer's content is discarded on each Present; RunFrame
            // clears it every frame anyway.
            presentParams.Windowed = true;
            presentParams.SwapEffect = SwapEffect.Discard;
            Device = new Microsoft.DirectX.Direct3D.Device(0, DeviceType.Hardware, m_Window, CreateFlags.SoftwareVertexProcessing, presentParams);
            m_SpriteBatch = new Microsoft.DirectX.Direct3D.Sprite(Device);

            DIDevice = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Keyboard);
            // NonExclusive and Background let the keyboard and mouse be read while other programs
            // also use them and while the window lacks focus.
            DIDevice.SetCooperativeLevel(m_Window, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background);
            DIDevice.Acquire();
            DIMouse = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Mouse);
            DIMouse.SetCooperativeLevel(m_Window, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background);
            DIMouse.Acquire();

            DSDevice = new Microsoft.DirectX.DirectSound.Device();
            // The Priority level lets this program set the primary buffer's format.
            DSDevice.SetCooperativeLevel(m_Window, CooperativeLevel.Priority);

            // Called last, so overrides find Device, DSDevice and both input devices ready.
            InitializeResources();
        }

        /// <summary>
        /// Runs one frame; false once the game loop is over.
        /// </summary>
        public bool RunFrame()
        {
            // Created turns false once the window has been closed, which ends Run.
            if (!m_Window.Created)
            {
                return false;
            }
            lock (m_Lock)
            {
                // The client origin on screen is refreshed first, so pieces and the cursor convert
                // Control.MousePosition to window coordinates with this frame's value.
                Position = m_Window.PointToScreen(Point.Empty);
                // Input is read before Update, so the triggers and clicks that game code sees
                // belong to this frame.
                Keyboard.Update();
                Mouse.Update();
                Update();
                // Sprites and texts are enumerated under the lock, so another thread cannot change
                // the lists mid-loop. Code inside these updates must not Add or Clear, because
                // that changes a list being enumerated and throws.
                foreach (Sprite sprite in m_Sprites)
                {
                    sprite.Update();
                }
                foreach (Text2D text in m_Texts)
                {
                    text.InternalUpdate();
                }

                Device.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);
                Device.BeginScene();
                m_SpriteBatch.Begin(SpriteFlags.AlphaBlend);
                // The highest ZOrder is drawn first, so it stands furthest behind.
                foreach (Sprite sprite in m_Sprites.OrderByDescending(item => item.ZOrder))
                {
                    // OrderByDescending is stable, so sprites with equal ZOrder are drawn in the
                    // order they were added, with later ones on top.
                    sprite.Render(m_SpriteBatch);
                }
                // Texts are drawn after the sprite batch ends, so they always appear above every
                // sprite.
                m_SpriteBatch.End();
                foreach (Text2D text in m_Texts)
                {
                    text.Render();
                }
                Device.EndScene();
                Device.Present();
            }
            // A Quit during this frame still lets the frame be drawn; then the window closes and
            // the false return stops Run.
            if (m_Quit)
            {
                m_Window.Close();
            }
            return !m_Quit;
        }
    }

    /// <summary>
    /// Holds one sound file in a DirectSound secondary buffer; hand it to Game.Add so that Clear
    /// disposes it.
    /// </summary>
    public class Sound : IDisposable
    {
        // Member vars
        private SecondaryBuffer m_SecondaryBuffer;
        private bool m_Disposed;

        // Constructors
        public Sound(String fileName)
        {
            // The description of a dsound buffer, and the filename
            BufferDescription dscr = new BufferDescription();
            // A static buffer loads the whole file at once, from SoundPath plus fileName, on
            // Game.DSDevice, so Start must have run.
            dscr.StaticBuffer = true;
            m_SecondaryBuffer = new SecondaryBuffer(Game.SoundPath+fileName, dscr, Game.DSDevice);
        }

        // Methods
        public virtual void Dispose()
        {
            // After this the buffer is null, so Play, Stop and IsPlaying can no longer be used.
            m_SecondaryBuffer.Dispose();
            m_SecondaryBuffer = null;
            m_Disposed = true;
        }

        // Properties
        public bool Disposed
        {
            get { return m_Disposed; }
        }

        // Member access
        public void Play()
        {
            // Priority 0 and default flags: the sound plays once, without looping.
            m_SecondaryBuffer.Play(0, BufferPlayFlags.Default);
        }
        public void Stop()
        {
            m_SecondaryBuffer.Stop();
        }
        public bool IsPlaying
        {
            get { return m_SecondaryBuffer.Status.Playing; }
        }
    }

    /// <summary>
    /// Holds per-frame key states from the DirectInput keyboard; RunFrame updates them before game
    /// code reads them.
    /// </summary>
    public sealed class Keyboard
    {
        // Structs
        struct KeyState
        {
            public bool IsPressed;
            public bool IsTriggered;
            public bool WasPressed;
        }

        // Member vars
        private static KeyState[] m_KeyStates = new KeyState[256];

        // Queries
        public static bool IsPressed(Key key)
        {
            // True while the key is held down during this frame.
            return m_KeyStates[(int)key].IsPressed;
        }
        public static bool IsTriggered(Key key)
        {
            // True only on the first frame a key is down.
            return m_KeyStates[(int)key].IsTriggered;
        }

        // Updating
        public static void Update()
        {
            
            // Do we have something stored in the buffer to read?
            // if so.. that becomes the pressed key(s),
            // otherwise.. no keys are pressed.
            {
                int i;

                // First init all keys to non-pressed
                for (i = 0; i < m_KeyStates.Length; i++)
                {
                    m_KeyStates[i].IsPressed = false;
                }

                // GetPressedKeys lists only the keys held now, so every key is reset first and
                // then only those keys are set.
                foreach (Key key in Game.DIDevice.GetPressedKeys())
                {
                    m_KeyStates[(int)key].IsPressed = true;
                }
            }

            {
                int i = 0;
                // A key held over frames 1 to 3 gives IsTriggered true, false, false. Releasing it
                // clears WasPressed, so the next press triggers again.
                while (i < m_KeyStates.Length)
                {
                    if (m_KeyStates[i].IsPressed) 
                    {
                        if (m_KeyStates[i].WasPressed)
                        {
                            m_KeyStates[i].IsTriggered = false;
                        }
                        else
                        {
                            m_KeyStates[i].WasPressed = true;
                            m_KeyStates[i].IsTriggered = true;
                        }
                    }
                    else
                    {
                        m_KeyStates[i].WasPressed = false;
                        m_KeyStates[i].IsTriggered = false;
                    }
                    i++;
                }
            }
        }

        // We don't want to instantiate the class
        private Keyboard()
        {
        }
    }

    /// <summary>
    /// The picture of one board cell; m_Index is the position in PlayerBoard.m_Cells of the cell it
    /// shows.
    /// </summary>
    public class BoardPiece : Sprite
    {
        // Member vars
        public int m_Index;
        /// <summary>
        /// True while the piece shows a flashing preview instead of its cell's element.
        /// </summary>
        public bool m_IsFlashing;

        // Constructors
        public BoardPiece()
	        : base()
        {
        }
        // Copy constructor
	    protected BoardPiece(BoardPiece piece)
            : base(piece)
        {
        }

        // Clone
        public override Object Clone()
        {
            return new BoardPiece(this);
        }

        // Shows the animation of the new state
        public void ChangeState(EElement newstate, bool flashing)
        {
            m_IsFlashing = flashing;
          
            // Removes the old animation before adding the new one. Flashing animations are passed
            // through Clone, while the steady ones are added as the shared ElementalStormGame
            // instances. Any state other than the four elements, BLANK included, shows the empty
            // cell.
            Clear();
            switch (newstate)
            {
                case EElement.EARTH :
                {
                    if (flashing)
                    {
                        Add((Animation)ElementalStormGame.FlashingEarthcellAnimation.Clone());
                    }
                    else
                    {
                        Add(ElementalStormGame.EarthcellAnimation);
                    }
                    break;
                }
                case EElement.FIRE:
                {
                    if (flashing)
                    {
                        Add((Animation)ElementalStormGame.FlashingFirecellAnimation.Clone());
                    }
                    else
                    {
                        Add(ElementalStormGame.FirecellAnimation);
                    }
                    break;
                }
                case EElement.WATER:
                {
                    if (flashing)
                    {
                        Add((Animation)ElementalStormGame.FlashingWatercellAnimation.Clone());
                    }
                    else
                    {
                        Add(ElementalStormGame.WatercellAnimation);
                    }
                    break;
                }
                case EElement.WIND:
                {
                    if (flashing)
                    {
                        Add((Animation)ElementalStormGame.FlashingWindcellAnimation.Clone());
                    }
                    else
                    {
                        Add(ElementalStormGame.WindcellAnimation);
                    }
                    break;
                }
                default :
                {
                    Add(ElementalStormGame.EmptycellAnimation);
                    break;
                }
            }
        }
    }

    public class PlayerPiece : BoardPiece
    {
        /// <summary>
        /// Lets the player place the cursor's element on a blank cell, but only while the timer
        /// runs and the game is not paused.
        /// </summary>
        public override void Update()
        {
            // are we playing a game?
            if (ElementalStormGame.GameTimer.TotalSeconds > 0 && ElementalStormGame.Paused == false)
            {
                // check for mouse/cell intersection
                int curmx = Control.MousePosition.X - Game.Position.X;
                int curmy = Control.MousePosition.Y - Game.Position.Y;
                int mouserecth = ElementalStormGame.ElementalCursor.Animation.CurrentPicture.Height;
                int mouserectw = ElementalStormGame.ElementalCursor.Animation.CurrentPicture.Width;
                int piecerecth = Animation.FirstPicture.Height;
                int piecerectw = Animation.FirstPicture.Width;

                // The hotspot is a 1x1 point at the centre of the cursor picture, because the
                // cursor sprite's top-left sits on the mouse. The piece rectangle is 4 pixels
                // smaller: a 60x60 piece at (100, 100) reacts to hotspots from 100 to 155 on each
                // axis.
                Rectangle playerpiecerect = new Rectangle(Position.X, Position.Y, piecerectw - 4, piecerecth - 4); // -4 pixels to fit into the border
                EElement CellState = ElementalStormGame.PlayerBoard.m_Cells[m_Index].State;
                if (CellState == EElement.BLANK && playerpiecerect.IntersectsWith(new Rectangle(curmx + mouserectw / 2, curmy + mouserecth / 2, 1, 1)))
                {
                    // IsClicked holds for one frame only, so holding the button down places just
                    // one element.
                    if (Mouse.IsClicked(Mouse.DIMouseButtons.Left))
                    {
                        // assign state
                        ElementalStormGame.PlayerBoard.SetCellStatus(m_Index, ElementalStormGame.ElementalCursor.m_Cell.State);

                        // change piece's state
                        ChangeState(ElementalStormGame.PlayerBoard.GetCellStatus(m_Index), false);

                        // play shooting sound
                        ElementalStormGame.Shoot.Play();

                        // Update player next cell
                        EElement nextState = ElementalStormGame.PlayerNextPiece.Get();
                        ElementalStormGame.ElementalCursor.m_Cell.State = nextState;
                    }
                    else
                    {
                        // change state of piece
                        if (m_IsFlashing == false)
                        {
                            ChangeState(ElementalStormGame.ElementalCursor.m_Cell.State, true);
                        }
                    }
                }
                else
                {
                    // When the mouse leaves a blank cell that is still flashing, the empty picture
                    // comes back; filled cells are left as they are.
                    if (CellState == EElement.BLANK && m_IsFlashing == true)
                    {
                        ChangeState(CellState, false);
                    }
                }
            }
        }
    }

    public class EnemyPiece : BoardPiece
    {

        /// <summary>
        /// Does nothing each frame; enemy pieces take no mouse input.
        /// </summary>
        public override void Update()
        {
        }
    }

    public class ElementalCursor : Sprite
    {
        // Member vars
        public BoardCell m_Cell;

        // Constructors
        public ElementalCursor()
	        : base()
        {
        }
        // Copy constructor
	    protected ElementalCursor(ElementalCursor piece)
            : base(piece)
        {
        }

        // Clone
        public override Object Clone()
        { 
            return new ElementalCursor(this);
        }

        // Update
        public override void Update()
        {
            // The sprite's top-left follows the mouse in window coordinates, which is why
            // PlayerPiece tests the picture's centre.
            int curmx = Control.MousePosition.X - Game.Position.X;
            int curmy = Control.MousePosition.Y - Game.Position.Y;
            
            Position = new System.Drawing.Point(curmx, curmy);
            
            // The picture is rebuilt from m_Cell every frame, so changing m_Cell.State is enough
            // to change what the cursor shows.
            Clear();
            switch (m_Cell.State)
            {
                case EElement.EARTH:
                    Add(ElementalStormGame.EarthcellAnimation);
                    break;

                case EElement.FIRE:
                    Add(ElementalStormGame.FirecellAnimation);
                    break;

                case EElement.WATER:
                    Add(ElementalStormGame.WatercellAnimation);
                    break;

                case EElement.WIND:
                    Add(ElementalStormGame.WindcellAnimation);
                    break;

                default:
                    Add(ElementalStormGame.EmptycellAnimation);
                    break;
            }
        }
    }

    /// <summary>
    /// Queue of upcoming elements. m_States[0] is drawn at m_Position and each later one 60 pixels
    /// further in m_Direction; for example, DOWN from (500, 100) gives y 100, 160, 220 and 280. Its
    /// sprites are handed to Game.Add, so they are drawn until Game.Clear.
    /// </summary>
    public class NextCell 
    {
        private const int NUM_SPRITES = 4;
        public System.Drawing.Point m_Position;
        protected System.Random m_rand;
        /// <summary>
        /// Always four entries, each matching the sprite with the same index.
        /// </summary>
        public List<EElement> m_States;
        public List<Sprite> m_Sprites;
        protected EDirection m_Direction;

        public NextCell(System.Drawing.Point pt, EDirection direction)
        {
            m_Direction = direction;
            m_States = new List<EElement>();
            m_Sprites = new List<Sprite>();
            m_Position = new System.Drawing.Point(pt.X, pt.Y);

            m_rand = new System.Random();
            // Next(0, 4) gives 0 to 3, which is cast to EElement.
            m_States.Add((EElement)m_rand.Next(0, 4));

            m_States.Add((EElement)m_rand.Next(0, 4));

            m_States.Add((EElement)m_rand.Next(0, 4));

            m_States.Add((EElement)m_rand.Next(0, 4));

            m_Sprites.Add(new Sprite());
            m_Sprites.Add(new Sprite());
            m_Sprites.Add(new Sprite());
            m_Sprites.Add(new Sprite());
            for (int i = 0; i < NUM_SPRITES; ++i)
            {
                m_Sprites[i].Clear();
                // The subclass hands its direction to this constructor, so the first layout
                // already follows it.
                switch (m_Direction)
                {
                    case EDirection.UP:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X, m_Position.Y - i * 60);
                        break;

                    case EDirection.DOWN:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X, m_Position.Y + i * 60);
                        break;

                    case EDirection.LEFT:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X - i * 60, m_Position.Y);
                        break;

                    case EDirection.RIGHT:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X + i * 60, m_Position.Y);
                        break;

                    // Any other direction lays the row out to the right.
                    default:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X + i * 60, m_Position.Y);
                        break;
                }
                switch (m_States[i])
                {
                    case EElement.EARTH:
                        m_Sprites[i].Add(ElementalStormGame.EarthcellAnimation);
                        break;

                    case EElement.FIRE:
                        m_Sprites[i].Add(ElementalStormGame.FirecellAnimation);
                        break;

                    case EElement.WIND:
                        m_Sprites[i].Add(ElementalStormGame.WindcellAnimation);
                        break;

                    case EElement.WATER:
                        m_Sprites[i].Add(ElementalStormGame.WatercellAnimation);
                        break;
                }
                // ElementalStormGame's animations must be loaded before a NextCell is made.
                Game.Add(m_Sprites[i]);
            }
        }

        public EElement Get()
        {
            // Drops the front element and appends a new random one, so the count stays four, then
            // redraws every slot.
            m_States.RemoveAt(0);

            m_States.Add((EElement)m_rand.Next(0, 4));

            for (int i = 0; i < m_Sprites.Count; ++i)
            {
                m_Sprites[i].Clear();
                // Positions are recomputed here in the same direction as in the constructor.
                switch (m_Direction)
                {
                    case EDirection.UP:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X, m_Position.Y - i * 60);
                        break;

                    case EDirection.DOWN:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X, m_Position.Y + i * 60);
                        break;

                    case EDirection.LEFT:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X - i * 60, m_Position.Y);
                        break;

                    case EDirection.RIGHT:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X + i * 60, m_Position.Y);
                        break;

                    default:
                        m_Sprites[i].Position = new System.Drawing.Point(m_Position.X + i * 60, m_Position.Y);
                        break;
                }
                switch (m_States[i])
                {
                    case EElement.EARTH:
                        m_Sprites[i].Add(ElementalStormGame.EarthcellAnimation);
                        break;

                    case EElement.FIRE:
                        m_Sprites[i].Add(ElementalStormGame.FirecellAnimation);
                        break;

                    case EElement.WIND:
                        m_Sprites[i].Add(ElementalStormGame.WindcellAnimation);
                        break;

                    case EElement.WATER:
                        m_Sprites[i].Add(ElementalStormGame.WatercellAnimation);
                        break;
                }
            }
            // Returns the element now at the front, which stays drawn in the first slot, not the
            // one just removed.
            return m_States[0];
        }
    }
    /// <summary>
    /// Queue laid out downward from its point.
    /// </summary>
    public class PlayerNextCell : NextCell
    {

        public PlayerNextCell(System.Drawing.Point pt)
            : base(pt, EDirection.DOWN)
        {
        }
    }
    /// <summary>
    /// Queue laid out upward from its point.
    /// </summary>
    public class OpponentNextCell : NextCell
    {
        public OpponentNextCell(System.Drawing.Point pt)
            :base(pt, EDirection.UP)
        {
        }
    }
}
