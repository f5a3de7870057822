namespace ElementalStorm
{
	/// <summary>
	/// Numbered from 1, so that the default value is none of the directions.
	/// </summary>
	public enum EDirection
	{
		UP = 1,
		DOWN,
		LEFT,
		RIGHT
	}
}
