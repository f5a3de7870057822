namespace ElementalStorm
{
	/// <summary>
	/// The four elements are 0 to 3 in chain order (BoardCell.NextState); BLANK is an empty cell
	/// and INVALID the answer for a cell off the board.
	/// </summary>
	public enum EElement
	{
		EARTH,
		WATER,
		WIND,
		FIRE,
		BLANK,
		INVALID
	}
}
