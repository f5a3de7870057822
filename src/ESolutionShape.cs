/*
 * The solution shapes an AISolution can be asked for; DIAMOND is the only one.
 */
namespace ElementalStorm
{
	public enum ESolutionShape
	{
		DIAMOND
	}
}
