/*
 * Holds one board cell's element state, display state and sprite; Clone copies all three and
 * clones the sprite too.
 */
#region Using directives

using System;

#endregion

namespace ElementalStorm
{	
	public class BoardCell : ICloneable
	{

		public enum EDispState
		{

			NORMAL,

			FLASHING,

			CHANGING,

			CHANGED

		}

		protected BoardCell(BoardCell boardcell)
		{
			m_State = boardcell.m_State;
			m_DispState = boardcell.m_DispState;
			// The copy gets its own cloned sprite, so the source cell must already have one.
			m_Sprite = (BoardPiece)boardcell.m_Sprite.Clone();
		}

		public virtual void Dispose()
		{
			m_State = EElement.BLANK;
		}

		public virtual object Clone()
		{
			return new BoardCell(this);
		}

		public BoardCell(EElement state)
		{
			m_State = state;
			m_DispState = EDispState.NORMAL;
		}

		private EElement m_State;

		private EDispState m_DispState;

		public BoardPiece m_Sprite;

		public EElement State
		{
			get
			{
				return m_State;
			}
			set
			{
				m_State = value;
			}
		}

		public BoardCell.EDispState DispState
		{
			get
			{
				return m_DispState;
			}
			set
			{
				m_DispState = value;
			}
		}

		public static EElement NextState(EElement state)
		{
			// Cycles through the first four element values by integer value, wrapping around: 3
			// gives 0.
			return (EElement)(((int)state + 1) % 4);
		}

	}
}
