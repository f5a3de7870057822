using System.Collections.Generic;
using System.Drawing;

namespace ElementalStorm
{
	/// <summary>
	/// Rows x columns cells, stored row-major. Placements made through SetCellStatus are resolved
	/// by Update: the placement's score is added, and the cells it matches convert to the next
	/// element.
	/// </summary>
	public class Board
	{
		public List<BoardCell> m_Cells;

		public int m_Columns;

		int m_Rows;

		Point m_TopLeft;

		int m_Score;

		Queue<int> m_Placements;

		public Board(int rows, int columns)
		{
			m_Rows = rows;
			m_Columns = columns;
			m_Cells = new List<BoardCell>();
			for (int i = 0; i < rows * columns; i++)
			{
				m_Cells.Add(new BoardCell(EElement.BLANK));
			}
			m_Placements = new Queue<int>();
		} // constructor

		public int Rows
		{
			get
			{
				return m_Rows;
			}
		}

		public int Columns
		{
			get
			{
				return m_Columns;
			}
		}

		public Point TopLeft
		{
			get
			{
				return m_TopLeft;
			}
			set
			{
				m_TopLeft = value;
			}
		}

		public int Score
		{
			get
			{
				return m_Score;
			}
		}

		public EElement GetCellStatus(int index)
		{
			return m_Cells[index].State;
		} // function GetCellStatus

		public EElement GetCellStatus(int row, int column)
		{
			// Off the board there is no cell; a column past an edge does not wrap into another row.
			if (row < 0 || row >= m_Rows || column < 0 || column >= m_Columns)
			{
				return EElement.INVALID;
			}
			return m_Cells[row * m_Columns + column].State;
		} // function GetCellStatus

		public void SetCellStatus(int index, EElement state)
		{
			m_Cells[index].State = state;
			m_Placements.Enqueue(index);
		} // function SetCellStatus

		public void Update()
		{
			// Each placement is resolved once. The cells matched, chains included, convert to the
			// element after the one they matched as.
			while (m_Placements.Count > 0)
			{
				int index = m_Placements.Dequeue();
				EElement state = m_Cells[index].State;
				m_Score += ElementObj.GetScore(index, state, this);
				List<ElementObj> matches = ElementObj.GetLevelList(index, state, this);
				foreach (ElementObj match in matches)
				{
					EElement nextState = BoardCell.NextState(match.Element);
					m_Cells[match.Index].State = nextState;
					m_Cells[match.Index].m_Sprite.ChangeState(nextState, false);
				}
				if (matches.Count > 0)
				{
					ElementalStormGame.Die.Play();
				}
			}
		} // function Update
	} // class Board
} // namespace ElementalStorm
