using System.Collections.Generic;

namespace ElementalStorm
{
	/// <summary>
	/// The cells that the AI fills with TriggerState around TriggerPoint, so that the trigger piece
	/// placed there last matches them all at once.
	/// </summary>
	public class AISolution
	{
		Location m_TriggerPoint;

		EElement m_TriggerState;

		int m_MaxMoves;

		List<int> m_Moves;

		public AISolution(Location triggerPoint, EElement triggerState, int maxMoves)
		{
			m_TriggerPoint = triggerPoint;
			m_TriggerState = triggerState;
			m_MaxMoves = maxMoves;
			m_Moves = new List<int>();
		} // constructor

		public void CreateSolution(Board board, ESolutionShape shape)
		{
			// DIAMOND: the blank cells above, left of, right of and below the trigger point, each
			// wanting the trigger element. The trigger point itself is left to the AI.
			int row = m_TriggerPoint.Row;
			int column = m_TriggerPoint.Column;
			int[] rows = { row - 1, row, row, row + 1 };
			int[] columns = { column, column - 1, column + 1, column };
			for (int i = 0; i < rows.Length && m_Moves.Count < m_MaxMoves; i++)
			{
				if (board.GetCellStatus(rows[i], columns[i]) == EElement.BLANK)
				{
					m_Moves.Add(rows[i] * board.Columns + columns[i]);
				}
			}
		} // function CreateSolution

		public int GetNextMove(EElement element)
		{
			// Takes the next move that wants element out of the solution; -1 when none is left.
			if (element != m_TriggerState || m_Moves.Count == 0)
			{
				return -1;
			}
			int move = m_Moves[0];
			m_Moves.RemoveAt(0);
			return move;
		} // function GetNextMove

		public EElement TriggerState
		{
			get
			{
				return m_TriggerState;
			} // get
		} // property TriggerState

		public Location TriggerPoint
		{
			get
			{
				return m_TriggerPoint;
			} // get
		} // property TriggerPoint
	} // class AISolution
} // namespace ElementalStorm
