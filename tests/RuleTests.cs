/*
 * Checks the game rules through the shared game state: the tests first enter the first earth
 * level, then act on PlayerBoard or EnemyBoard and check cell states and scores. Board placements
 * go through Place, which sets a cell and runs one board update so matches resolve. The opponent
 * test queues pieces and alternates opponent and board updates, while the input tests step frames
 * between hover and button changes.
 */
using System.Windows.Forms;
using Xunit;
using static ElementalStorm.ElementalStormGame;

namespace ElementalStorm.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void BoardScoresOnlyNeighboursAndChains()
        {
            Player.Level(EGameState.EARTH_LEVEL1);
            Board board = PlayerBoard;
            // Indices outside the grid on either axis give INVALID instead of failing.
            Assert.Equal(EElement.INVALID, board.GetCellStatus(-1, 0));
            Assert.Equal(EElement.INVALID, board.GetCellStatus(0, -1));
            Assert.Equal(EElement.INVALID, board.GetCellStatus(board.Rows, 0));
            Assert.Equal(EElement.INVALID, board.GetCellStatus(0, board.Columns));

            // The last cell of a row and the first of the next are no neighbours.
            Place(board, 12, EElement.FIRE);
            // Rows are 13 cells wide, so 12 ends row zero and 13 starts row one.
            Place(board, 13, EElement.FIRE);
            Assert.Equal(0, board.Score);
            Assert.Equal(EElement.FIRE, board.GetCellStatus(12));
            Assert.Equal(EElement.FIRE, board.GetCellStatus(13));

            // Two earths match (2^2 x 1) and the water beside them is the chain's second level (2^1 x 2).
            Place(board, 30, EElement.WATER);
            Place(board, 28, EElement.EARTH);
            Assert.Equal(0, board.Score);
            Place(board, 29, EElement.EARTH);
            // Score is 4 + 4 = 8.
            Assert.Equal(8, board.Score);
            // Matched earths step up to water, and the chained water steps up to wind.
            Assert.Equal(EElement.WATER, board.GetCellStatus(28));
            Assert.Equal(EElement.WATER, board.GetCellStatus(29));
            Assert.Equal(EElement.WIND, board.GetCellStatus(30));
        }

        [Fact]
        public void OpponentFillsTheFirstDiamondThenFiresItsCentre()
        {
            Player.Start();
            Player.Game.ChangeStates(EGameState.EARTH_LEVEL1);
            Board board = EnemyBoard;
            AI ai = new AI(board);
            // Queue order decides placement: one earth, then the water, then four more earths, six
            // pieces in all.
            ai.AddPiece(EElement.EARTH);
            ai.AddPiece(EElement.WATER);
            for (int i = 0; i < 4; i++)
            {
                ai.AddPiece(EElement.EARTH);
            }
            ai.Initialize();
            int[] diamond = { 1, 13, 15, 27 };
            // Five turns place five pieces: four earths on the diamond around cell 14 and the
            // water in the last cell.
            for (int i = 0; i < 5; i++)
            {
                ai.Update();
                board.Update();
            }
            foreach (int index in diamond)
            {
                Assert.Equal(EElement.EARTH, board.GetCellStatus(index));
            }
            Assert.Equal(EElement.WATER, board.GetCellStatus(board.m_Cells.Count - 1));
            Assert.Equal(EElement.BLANK, board.GetCellStatus(14));
            Assert.Equal(0, board.Score);

            ai.Update();
            board.Update();
            // Earth in centre 14 joins five earths, 2^5 x 1 = 32, and all five become water.
            Assert.Equal(32, board.Score);
            foreach (int index in new[] { 1, 13, 14, 15, 27 })
            {
                Assert.Equal(EElement.WATER, board.GetCellStatus(index));
            }
        }

        [Fact]
        public void HoverPreviewBlinksOnItsOwn()
        {
            Player.Level(EGameState.EARTH_LEVEL1);
            // Indexes the array by the cursor's element value, so this order must match the enum
            // order of the four elements.
            Animation original = new[] { FlashingEarthcellAnimation, FlashingWatercellAnimation, FlashingWindcellAnimation, FlashingFirecellAnimation }[(int)ElementalStormGame.ElementalCursor.m_Cell.State];
            Player.Hover(40);
            Player.Frames(1);
            Animation preview = PlayerBoard.m_Cells[40].m_Sprite.Animation;
            Assert.Same(original.FirstPicture, preview.CurrentPicture);

            // Frame ten: the preview has switched to the empty picture while the cursor's own
            // animation stays unchanged.
            Player.Frames(9);
            Assert.Same(EmptycellAnimation.FirstPicture, preview.CurrentPicture);
            Assert.Same(original.FirstPicture, original.CurrentPicture);
            // Ten frames later, at frame twenty, the preview is back on the element picture.
            Player.Frames(10);
            Assert.Same(original.FirstPicture, preview.CurrentPicture);
        }

        [Fact]
        public void HeldButtonDropsOnce()
        {
            Player.Level(EGameState.EARTH_LEVEL1);
            Player.Hover(0);
            Player.Button(true);
            Player.Frames(1);
            Player.Hover(2);
            // Still holding the button after moving to cell 2 must not place a second piece.
            Player.Frames(2);
            Player.Button(false);
            Assert.NotEqual(EElement.BLANK, PlayerBoard.GetCellStatus(0));
            Assert.Equal(EElement.BLANK, PlayerBoard.GetCellStatus(2));
        }

        private static void Place(Board board, int index, EElement element)
        {
            board.SetCellStatus(index, element);
            // The update resolves matches and scores for the placement.
            board.Update();
        }
    }
}
