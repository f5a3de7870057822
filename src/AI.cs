using System.Collections.Generic;

namespace ElementalStorm
{	
	/// <summary>
	/// Places queued pieces to fill the current diamond solution, then fills its trigger point and
	/// starts a new diamond.
	/// </summary>
	public class AI
	{
		bool m_ReadyForTrigger;

		List<AISolution> m_Solutions;

		Queue<EElement> m_PiecesToPlace;

		Board m_Board;

		int m_Timer;

		int m_TriggerTime;

		EElement m_NextPiece;

		bool m_NextPieceReady;

		public AI(Board board)
		{
			m_ReadyForTrigger = false;
			m_Board = board;
			m_Solutions = new List<AISolution>();
			m_PiecesToPlace = new Queue<EElement>();
			m_TriggerTime = 21;
		} // constructor

		public void Initialize()
		{
			// Create trigger point and initial solution
			Location triggerPoint = FindTriggerPoint();
			// Peek throws on an empty queue, so at least one piece must be added before
			// Initialize.
			AISolution solution = new AISolution(triggerPoint, m_PiecesToPlace.Peek(), 5);
			solution.CreateSolution(m_Board, ESolutionShape.DIAMOND);
			m_Solutions.Add(solution);
		} // function Initialize

		private Location FindTriggerPoint()
		{
			Location triggerPoint = new Location();
			int endRows = m_Board.Rows - 2;
			int endColumns = m_Board.Columns - 1;

			// Find a diamond of blank cells
			bool found = false;
			// Scans top to bottom, left to right, and the first fit wins. The diamond's centre,
			// one row below the top cell, is returned. With no fit, the new Location is returned
			// unchanged.
			for (int row = 0; row < endRows && !found; row++)
			{
				for (int column = 1; column < endColumns && !found; column++)
				{
					if (m_Board.GetCellStatus(row, column) == EElement.BLANK &&
						m_Board.GetCellStatus(row + 1, column) == EElement.BLANK &&
						m_Board.GetCellStatus(row + 1, column - 1) == EElement.BLANK &&
						m_Board.GetCellStatus(row + 1, column + 1) == EElement.BLANK &&
						m_Board.GetCellStatus(row + 2, column) == EElement.BLANK)
					{
						triggerPoint.Row = row + 1;
						triggerPoint.Column = column;
						found = true;
					} // if blank diamond found
				}
			}

			return triggerPoint;
		} // function FindTriggerPoint

		public int TriggerTime
		{
			get
			{
				return m_TriggerTime * 2;
			} // get
			set
			{
				// The stored half is always odd. Setting 40 gives 40/2 = 20, which is even, so 42
				// is used: 21 is stored and 42 is read back.
				if ((value / 2) % 2 == 0)
				{
					value += 2;
				} 

				m_TriggerTime = value / 2;
			} // set
		} // property TriggerTime

		public void AddPiece(EElement element)
		{
			m_PiecesToPlace.Enqueue(element);
		} // function AddPiece

		public void Update()
		{
			// Increment timer and check for add
			if (m_Timer++ % m_TriggerTime == 0)
			{
				// With an odd period the incremented timer alternates parity between firings (1,
				// 22, 43 for 21), so one firing fetches the next piece and the following one
				// queues it.
				if (m_Timer % 2 == 0)
				{
					m_NextPiece = ElementalStormGame.OpponentNextPiece.Get();
					m_NextPieceReady = true;
				}
				else
				{
					if (m_NextPieceReady)
					{
						m_NextPieceReady = false;
						m_PiecesToPlace.Enqueue(m_NextPiece);
					}
				}
			} // if time to add

			// Check if piece queue has pieces
			if (m_PiecesToPlace.Count > 0)
			{
				// Get piece
				EElement type = m_PiecesToPlace.Dequeue();

				// Choose move
				int move = m_Solutions[0].GetNextMove(type);

				// Check if available
				while (move != -1 && m_Board.GetCellStatus(move) != EElement.BLANK)
				{
					// Skips solution cells that are already filled; -1 means the solution has no
					// moves left.
					move = m_Solutions[0].GetNextMove(type);
				} // while move not available

				if (move != -1)
				{
					// Place piece on board
					m_Board.SetCellStatus(move, type);
					m_Board.m_Cells[move].m_Sprite.ChangeState(type, false);
				} // if move available

				// If no more moves, place piece in an empty slot elsewhere and update solutions
				if (move == -1)
				{
					m_ReadyForTrigger = true;
					if (m_Solutions[0].TriggerState == type)
					{
						// Get trigger point
						int pointIndex = m_Solutions[0].TriggerPoint.GetIndex(m_Board.Columns);

						// Use found trigger point and create next solution
						Location triggerPoint = FindTriggerPoint();
						// EARTH seeds the next solution when no piece is queued.
						EElement nextType = EElement.EARTH;
						if (m_PiecesToPlace.Count > 0)
						{
							nextType = m_PiecesToPlace.Peek();
						}
						AISolution solution = new AISolution(triggerPoint, nextType, 4);
						solution.CreateSolution(m_Board, ESolutionShape.DIAMOND);

						// Replace old solution with new one
						m_Solutions.RemoveAt(0);
						// After this swap m_Solutions[0] is the new solution, which is why the old
						// trigger index was read first.
						m_Solutions.Add(solution);

						// Place piece at trigger point
						m_Board.SetCellStatus(pointIndex, type);
						m_Board.m_Cells[pointIndex].m_Sprite.ChangeState(type, false);
					}
					else
					{
						// Search for any valid place on the board.
						for (int k = m_Board.m_Cells.Count - 1; k >= 0; k--)
						{
							// Cells are tried from the last one backwards, and the trigger point
							// is kept blank for a matching piece. If no cell is blank, the piece
							// is dropped.
							if (m_Board.GetCellStatus(k) == EElement.BLANK &&
								k != m_Solutions[0].TriggerPoint.GetIndex(m_Board.Columns))
							{
								m_Board.SetCellStatus(k, type);
								m_Board.m_Cells[k].m_Sprite.ChangeState(type, false);
								break;
							} // if position is blank
						} // for each cell
					} // if trigger point
				} // if move not available
			}
		} // function Update
	} // class AI
} // namespace ElementalStorm
