/*
 * Drives the game through its window with the Player helper and checks one job in each test: the
 * menu, the story screens, dropping pieces and scoring, the opponent, the countdown, pausing and
 * quitting. The game's state is static and read through the using static import, so each test
 * first calls Player.Start or Player.Level to build a fresh game on a new window. Key presses and
 * clicks run their own frames; where a change comes from the game's timer, WaitFor polls for it
 * instead.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static ElementalStorm.ElementalStormGame;

namespace ElementalStorm.Tests
{
    /// <summary>
    /// One test a job of the game, played through its window.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void StartShowsTheMenuWithStartSelected()
        {
            Player.Start();
            // After one frame Start carries its selected animation while Quit keeps the plain one.
            Player.Frames(1);
            Assert.Equal(EGameState.MAIN_SCREEN, GameState);
            Assert.Same(StartTextSelectedAnimation, StartTextSprite.Animation);
            Assert.Same(QuitTextAnimation, QuitTextSprite.Animation);
        }

        [Fact]
        public void MenuStartsTheStoryOrQuits()
        {
            Player.Start();
            // Down then Up brings the selection back to Start, so Return opens the intro.
            Player.Press(Keys.Down);
            Player.Press(Keys.Up);
            Player.Press(Keys.Return);
            Assert.Equal(EGameState.INTRO, GameState);

            Player.Start();
            // Window point (512, 600), moved to screen coordinates by Game.Position; a click there
            // starts the story just as Return on Start does.
            Cursor.Position = new Point(Game.Position.X + 512, Game.Position.Y + 600);
            Player.Click();
            Assert.Equal(EGameState.INTRO, GameState);

            Player.Start();
            Player.Press(Keys.Down);
            Assert.Same(QuitTextSelectedAnimation, QuitTextSprite.Animation);
            // With Quit selected, Return ends the game loop, so Press gives false and the window
            // is gone.
            Assert.False(Player.Press(Keys.Return));
            Assert.True(Player.Window.IsDisposed);
        }

        [Theory]
        [InlineData(EGameState.INTRO, EGameState.EARTH_LEVEL1)]
        [InlineData(EGameState.EARTH_FINISH, EGameState.WATER_INTRO)]
        [InlineData(EGameState.FIRE_FINISH, EGameState.FINISH)]
        [InlineData(EGameState.FINISH, EGameState.MAIN_SCREEN)]
        [InlineData(EGameState.GAME_OVER, EGameState.MAIN_SCREEN)]
        public void SpaceMovesOnFromEveryStoryScreen(EGameState screen, EGameState next)
        {
            Player.Start();
            // ChangeStates jumps straight to the screen, so each row tests one screen on its own.
            Player.Game.ChangeStates(screen);
            // Held over several frames, as a person's press is.
            Player.Press(Keys.Space, 4);
            Assert.Equal(next, GameState);
        }

        [Fact]
        public void ClickDropsTheCursorsElementAndAMatchScores()
        {
            Player.Level(EGameState.EARTH_LEVEL1);
            EElement element = ElementalStormGame.ElementalCursor.m_Cell.State;
            // m_States[1] is the piece the cursor should hold once the current one is dropped.
            EElement queued = PlayerNextPiece.m_States[1];
            // The same element placed at 30, beside the drop at 31, makes a pair.
            PlayerBoard.SetCellStatus(30, element);

            Player.Hover(31);
            Player.Click();

            // After the drop the queue is refilled to four pieces, the pair scores 4, and both
            // cells move on to the next element.
            Assert.Equal(queued, ElementalStormGame.ElementalCursor.m_Cell.State);
            Assert.Equal(4, PlayerNextPiece.m_States.Count);
            Assert.Equal("Player: 4", PlayerScore.Text);
            Assert.Equal(BoardCell.NextState(element), PlayerBoard.GetCellStatus(30));
            Assert.Equal(BoardCell.NextState(element), PlayerBoard.GetCellStatus(31));
        }

        [Fact]
        public void OpponentPlacesElementsAndScores()
        {
            Player.Level(EGameState.FIRE_LEVEL1);
            // Gives the AI up to 3000 frames, stopping at the first frame its score text changes.
            for (int i = 0; i < 3000 && EnemyScore.Text == "Enemy: 0"; i++)
            {
                Player.Frames(1);
            }
            Assert.NotEqual("Enemy: 0", EnemyScore.Text);
            // Matched cells convert rather than empty, so any placement leaves a non-blank cell.
            Assert.Contains(EnemyBoard.m_Cells, cell => cell.State != EElement.BLANK);
        }

        [Fact]
        public void CountdownEndsTheLevelOnTheScores()
        {
            Player.Level(EGameState.EARTH_LEVEL1);
            // Two FIRE cells side by side, each resolved in its own frame, give the player the 4
            // points that win the level.
            PlayerBoard.SetCellStatus(0, EElement.FIRE);
            Player.Frames(1);
            PlayerBoard.SetCellStatus(1, EElement.FIRE);
            Player.Frames(1);
            // Waits until the countdown has ticked below five minutes, so it is running before it
            // is cut to zero.
            WaitFor(() => GameTimer < TimeSpan.FromMinutes(5));
            GameTimer = TimeSpan.Zero;
            // The timer, not a frame run by the test, ends the level, so the state is polled.
            WaitFor(() => GameState != EGameState.EARTH_LEVEL1);
            Assert.Equal(EGameState.EARTH_FINISH, GameState);

            // With no points on the water level, the same zero countdown leads to GAME_OVER
            // instead.
            Player.Level(EGameState.WATER_LEVEL1);
            GameTimer = TimeSpan.Zero;
            WaitFor(() => GameState != EGameState.WATER_LEVEL1);
            Assert.Equal(EGameState.GAME_OVER, GameState);
        }

        [Fact]
        public void PFreezesTheLevelUntilPressedAgain()
        {
            Player.Level(EGameState.EARTH_LEVEL1);
            PlayerBoard.SetCellStatus(0, EElement.FIRE);
            Player.Frames(1);
            // Held for several frames, P still pauses only once.
            Player.Press(Keys.P, 4);
            Assert.Equal("PAUSED", PausedMessage.Text);
            // While paused the timer keeps its value through 1.5 seconds and two frames, and the
            // placement at 1 stays unscored.
            TimeSpan left = GameTimer;
            PlayerBoard.SetCellStatus(1, EElement.FIRE);
            Thread.Sleep(1500);
            Player.Frames(2);
            Assert.Equal(left, GameTimer);
            Assert.Equal("Player: 0", PlayerScore.Text);

            // Unpausing resolves the waiting placement, scoring 4, and lets the countdown run
            // again.
            Player.Press(Keys.P);
            Assert.Equal("", PausedMessage.Text);
            Assert.Equal("Player: 4", PlayerScore.Text);
            WaitFor(() => GameTimer < left);

            // A level left while paused does not leave the next one frozen.
            Player.Press(Keys.P);
            // Escape leaves the paused level for the menu; Return and Space go through the intro
            // back to EARTH_LEVEL1, where a new pair must score unhindered.
            Player.Press(Keys.Escape);
            Player.Press(Keys.Return);
            Player.Press(Keys.Space);
            Assert.Equal(EGameState.EARTH_LEVEL1, GameState);
            PlayerBoard.SetCellStatus(0, EElement.FIRE);
            Player.Frames(1);
            PlayerBoard.SetCellStatus(1, EElement.FIRE);
            Player.Frames(1);
            Assert.Equal("Player: 4", PlayerScore.Text);
        }

        [Fact]
        public void EscapeReturnsToTheMenuAndQQuits()
        {
            Player.Level(EGameState.EARTH_LEVEL1);
            Player.Press(Keys.Escape);
            Assert.Equal(EGameState.MAIN_SCREEN, GameState);

            // Q quits from a story screen as well: the loop ends and the window is disposed.
            Player.Game.ChangeStates(EGameState.WATER_INTRO);
            Assert.False(Player.Press(Keys.Q));
            Assert.True(Player.Window.IsDisposed);
        }

        /// <summary>
        /// Polls the condition up to 60 times, 50 ms apart, about three seconds in all, then
        /// asserts it so a timeout fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 60 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}
