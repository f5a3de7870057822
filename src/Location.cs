namespace ElementalStorm
{
	/// <summary>
	/// A cell's row and column on a board.
	/// </summary>
	public class Location
	{
		int m_Row;

		int m_Column;

		public int Row
		{
			get
			{
				return m_Row;
			}
			set
			{
				m_Row = value;
			}
		}

		public int Column
		{
			get
			{
				return m_Column;
			}
			set
			{
				m_Column = value;
			}
		}

		public int GetIndex(int columns)
		{
			return m_Row * columns + m_Column;
		}
	}
}
