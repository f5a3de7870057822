/*
 * Finds and scores chains of board cells by breadth-first search. GetLevelList starts from a
 * clicked cell: the clicked cell and its neighbours holding the same element form level 1. Each
 * cell found then leads to neighbours holding BoardCell.NextState of its element, one level
 * deeper. FindMatches supplies each step's neighbours and leaves out cells already reached, so
 * each cell enters the chain once. GetScore turns the number of cells per level into a score.
 */
using System;
using System.Collections.Generic;

namespace ElementalStorm
{
    class ElementObj
    {
        /// <summary>
        /// Static, so every ElementObj shares these two lists, and each constructor replaces them
        /// with new ones. The search methods keep their own lists and do not read these.
        /// </summary>
        private static List<ElementObj> m_AdjacencyList;
        private static List<int> m_ExclusionIndexList;
        private int m_Index;
        private int m_Level;
        private EElement m_Element;

        public ElementObj(int index)
        {
            m_Index = index;
            m_Element = EElement.INVALID;
            m_AdjacencyList = new List<ElementObj>();
            m_ExclusionIndexList = new List<int>();
            m_ExclusionIndexList.Add(m_Index);
        }

        public ElementObj(int index, EElement state, int level)
        {
            m_Index = index;
            m_Element = state;
            m_Level = level;
            m_AdjacencyList = new List<ElementObj>();
            m_ExclusionIndexList = new List<int>();
            m_ExclusionIndexList.Add(m_Index);
        }

        /// <summary>
        /// Copies exclusion_list after the object's own index.
        /// </summary>
        public ElementObj(int index, EElement state, int level, List<int> exclusion_list)
        {
            m_Index = index;
            m_Element = state;
            m_AdjacencyList = new List<ElementObj>();
            m_ExclusionIndexList = new List<int>();
            m_ExclusionIndexList.Add(m_Index);
            foreach(int ind in exclusion_list)
            {
                m_ExclusionIndexList.Add(ind);
            }
        }

        /// <summary>
        /// Returns the up to four orthogonal neighbours of index that hold state, minus any in
        /// exclusion_list. With 6 columns, index 14 is row 2, column 2, and its neighbours are 8,
        /// 20, 13 and 15; cells on an edge skip the neighbours off the board.
        /// </summary>
        public static List<int> FindMatches(int index, EElement state, Board board, List<int> exclusion_list)
        {
            //First retrieve the row and column
            int row = index / board.m_Columns;
            int col = index % board.m_Columns;

            List<int> match_list = new List<int>();

            // Check top cell
            if((row > 0) && (board.GetCellStatus(row-1, col) == state))
            {
                match_list.Add((row-1) * board.m_Columns + col);
            }

            // Check bottom cell
            if((row < board.Rows - 1) && (board.GetCellStatus(row+1, col) == state))
            {
                match_list.Add((row+1) * board.m_Columns + col);
            }

            // Check left cell
            if((col > 0) && (board.GetCellStatus(row, col-1) == state))
            {
                match_list.Add(row * board.m_Columns + col - 1);
            }

            // Check right cell
            if((col < board.Columns - 1) && (board.GetCellStatus(row, col+1) == state))
            {
                match_list.Add(row * board.m_Columns + col + 1);
            }

            // Remove exclusions
            if(match_list.Count > 0)
            {
                // Remove drops a single occurrence, which is enough because each neighbour is
                // added at most once.
                foreach(int ind in exclusion_list)
                {
                    match_list.Remove(ind);
                }
            }

            return match_list;
        }

        /// <summary>
        /// Returns cells in the order they are found, so levels never decrease and each level from
        /// 1 up appears. An empty list means no neighbour shares the clicked cell's element.
        /// </summary>
        public static List<ElementObj> GetLevelList(int index, EElement state, Board board)
        {             
            List<ElementObj>returnList = new List<ElementObj>();
            Queue<ElementObj> searchQueue = new Queue<ElementObj>(); // First in first out structure, for our breadth traversal
            List<int> itemsClicked = new List<int>();                // List to exclude

            int row = index / board.Columns;
            int col = index % board.Columns;
            int level = 1;

            // Check top cell
            if ((row > 0) && (board.GetCellStatus(row - 1, col) == state))
            {
                ElementObj newElem = new ElementObj((row - 1) * board.Columns + col, state, level);
                searchQueue.Enqueue(newElem);
                // Cells are marked when queued rather than when dequeued, which keeps any cell
                // from being queued twice.
                itemsClicked.Add(newElem.Index);
            }

            // Check bottom cell
            if ((row < board.Rows - 1) && (board.GetCellStatus(row + 1, col) == state))
            {
                ElementObj newElem = new ElementObj((row + 1) * board.Columns + col, state, level);
                searchQueue.Enqueue(newElem);
                itemsClicked.Add(newElem.Index);
            }

            // Check left cell
            if ((col > 0) && (board.GetCellStatus(row, col - 1) == state))
            {
                ElementObj newElem = new ElementObj(row * board.Columns + col - 1, state, level);
                searchQueue.Enqueue(newElem);
                itemsClicked.Add(newElem.Index);
            }

            // Check right cell
            if ((col < board.Columns - 1) && (board.GetCellStatus(row, col + 1) == state))
            {
                ElementObj newElem = new ElementObj(row * board.Columns + col + 1, state, level);
                searchQueue.Enqueue(newElem);
                itemsClicked.Add(newElem.Index);
            }

            // The clicked cell joins level 1 only when some neighbour matches it; level++ passes 1
            // and increments afterwards.
            if(searchQueue.Count > 0)
            {
                // Enqueue the first item clicked
                ElementObj elem = new ElementObj(index, state, level++);
                itemsClicked.Add(index);
                searchQueue.Enqueue(elem);

                // Add it to the return list
                foreach(ElementObj element in searchQueue)
                {
                    returnList.Add(element);
                }

                while (searchQueue.Count > 0)
                {
                    // Dequeue an ElementObj
                    ElementObj temp = searchQueue.Dequeue();

                    // Determine the next state
                    EElement nextState = BoardCell.NextState(temp.Element);

                    // Find continuous matches
                    List<int> nextMatches = ElementObj.FindMatches(temp.Index, nextState, board, itemsClicked);

                    // Enqueue these items
                    foreach(int matchIndex in nextMatches)
                    {
                        // One level below the cell it was reached from.
                        ElementObj newElem = new ElementObj(matchIndex, nextState, temp.Level + 1); 
                        searchQueue.Enqueue(newElem);
                        // Add it to the return list
                        returnList.Add(newElem);
                        itemsClicked.Add(matchIndex);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Scores the chain from index: each level with n cells adds 2^n times its level number.
        /// Level 1 with 3 cells and level 2 with 2 cells give 8 * 1 + 4 * 2 = 16; no chain gives 0.
        /// </summary>
        public static int GetScore(int index, EElement state, Board board)
        {
            List<ElementObj> searchList = ElementObj.GetLevelList(index, state, board);
            List<int> matchCounts = new List<int>();

            int totalscore = 0;
            int cur_level = 0;

            foreach(ElementObj obj in searchList)
            {
                // Relies on the order from GetLevelList: levels arrive in runs 1, 2, 3 and so on,
                // so a new level is always one more than cur_level, and matchCounts[k] counts
                // level k + 1.
                if(obj.Level != cur_level)
                {
                    matchCounts.Add(1);
                    cur_level++;
                }
                else
                {
                    matchCounts[cur_level-1]++;
                }
            }

            for(int i = 0; i < matchCounts.Count; ++i)
            {
                // Math.Pow returns a double, which is cast back to int.
                totalscore += (int)(Math.Pow(2, matchCounts[i])) * (i+1);
            }

            return totalscore;
        }

        public List<ElementObj> AdjacencyList
        {
            get { return m_AdjacencyList; }
            set { m_AdjacencyList = value; }
        }
        
        public List<int> ExclusionIndexList
        {
            get { return m_ExclusionIndexList; }
            set { m_ExclusionIndexList = value; }
        }

        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        public EElement Element
        {
            get { return m_Element; }
            set { m_Element = value; }
        }

        public int Level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }
    }
}
