/*
 * Holds a level's settings and four grids, indexed [column, row] and sized from the item-code map:
 * codes, fruits, blocker objects and creatures. Every cell accessor checks bounds, so reads off
 * the board give 0 or null and writes there are dropped, which lets neighbour scans skip edge
 * tests. Board queries build on one another: TakesFruit and IsCellLocked read codes, the landing
 * checks read the fruit grid, and findBestMatch and getHint both use MatchTag to decide which
 * fruits can form a run. The SetMax-style setters reset a running counter together with its limit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// The loaded level and its board: the map of item codes, the fruit grid, the grid of blockers
    /// and the grid of creatures. Column 0 is on the left and row 0 at the bottom; cells outside the
    /// board are never empty and hold nothing.
    /// </summary>
    public class Level
    {
        private int levelNumber;
        private int difficulty;
        /// <summary>
        /// Stays -1 when no moves limit is loaded; setMaxMoves sets this and maxMoves together, and
        /// the two time fields work the same way.
        /// </summary>
        private int moves = -1;
        private int maxMoves = -1;
        private float timeLimit = -1f;
        private float maxTimeLimit = -1f;
        private int score;
        /// <summary>
        /// Starts at 1, and setScoreGoal clamps to at least 1, so the goal is never zero or
        /// negative.
        /// </summary>
        private int scoreGoal = 1;
        private bool scoreObjective;
        private int fruitCount = 6;
        private bool showHint;
        private int bombsInterval;
        private int bombsPhase;
        private int juiceInterval;
        private int jugInterval;
        private int timeBonusInterval;
        private int vegetables;
        private int maxVegetables;
        private int fishCount;
        private int targetFish;
        /// <summary>
        /// An index of -1 with puzzleResolved true means no puzzle; SetPuzzleIndex keeps the two in
        /// step.
        /// </summary>
        private int puzzleIndex = -1;
        private bool puzzleResolved = true;
        private int comboHits;
        /// <summary>
        /// Counted once in the constructor from the loaded map and never lowered afterwards, unlike
        /// getBlocksLeft, which recounts the live board.
        /// </summary>
        private int totalBlocks;

        private int[,] map;
        private Fruit[,] fruits;
        private GameObject[,] gameObjects;
        /// <summary>
        /// Creature layer: crabs register here, and getBlocksLeft counts each non-null entry.
        /// </summary>
        private GameObject[,] ghosts;

        public Level(int[,] levelMap)
        {
            // The caller's array is kept, not copied, so later map edits made through this class
            // change that same array.
            map = levelMap;
            // The other grids take their size from map, so map has to be assigned first.
            fruits = new Fruit[GetColumns(), GetRows()];
            gameObjects = new GameObject[GetColumns(), GetRows()];
            ghosts = new GameObject[GetColumns(), GetRows()];
            for (int column = 0; column < GetColumns(); column++)
            {
                for (int row = 0; row < GetRows(); row++)
                {
                    if (IsBlockCode(map[column, row]))
                    {
                        totalBlocks++;
                    }
                }
            }
        }

        static bool IsBlockCode(int code)
        {
            // Shared by the constructor's total and getBlocksLeft, so both agree on what counts as
            // a block; codes 10 to 12 and 53 are also locked codes in IsCellLocked.
            return (code >= 10 && code <= 15) || (code >= 20 && code <= 26) || code == 28 || code == 50 || code == 51 || code == 53 || code == 54 || (code >= 63 && code <= 66) || code == 68;
        }

        public int getLevel() { return levelNumber; }
        public void setLevel(int value) { levelNumber = value; }
        public int getDifficulty() { return difficulty; }
        public void setDifficulty(int value) { difficulty = value; }
        public int getMoves() { return moves; }
        public void setMoves(int value) { moves = value; }
        public int getMaxMoves() { return maxMoves; }
        /// <summary>
        /// The limit and the running count are set together, so loading a level also refills the
        /// moves.
        /// </summary>
        public void setMaxMoves(int value) { maxMoves = moves = value; }
        public float getTimeLimit() { return timeLimit; }
        public void setTimeLimit(float value) { timeLimit = value; }
        public float getMaxTimeLimit() { return maxTimeLimit; }
        public void setMaxTimeLimit(float value) { maxTimeLimit = timeLimit = value; }
        public int getScore() { return score; }
        public void setScore(int value) { score = value; }
        public int getScoreGoal() { return scoreGoal; }
        /// <summary>
        /// Any value below 1 becomes 1.
        /// </summary>
        public void setScoreGoal(int value) { scoreGoal = Mathf.Clamp(value, 1, int.MaxValue); }
        public bool IsScoreObjective() { return scoreObjective; }
        public void SetScoreObjective(bool value) { scoreObjective = value; }
        public int getFruitCount() { return fruitCount; }
        public void setFruitCount(int value) { fruitCount = value; }
        public bool getShowHint() { return showHint; }
        public void setShowHint(bool value) { showHint = value; }
        public int getBombsInterval() { return bombsInterval; }
        public void setBombsInterval(int value) { bombsInterval = value; }
        public int getBombsPhase() { return bombsPhase; }
        public void setBombsPhase(int value) { bombsPhase = value; }
        public int getJuiceInterval() { return juiceInterval; }
        public void setJuiceInterval(int value) { juiceInterval = value; }
        public int getJugInterval() { return jugInterval; }
        public void setJugInterval(int value) { jugInterval = value; }
        public int getTimeBonusInterval() { return timeBonusInterval; }
        public void setTimeBonusInterval(int value) { timeBonusInterval = value; }
        public int GetVegetables() { return vegetables; }
        public void SetVegetables(int value) { vegetables = value; }
        public int GetMaxVegetables() { return maxVegetables; }
        /// <summary>
        /// As with moves, vegetables starts equal to its maximum.
        /// </summary>
        public void SetMaxVegetables(int value) { maxVegetables = vegetables = value; }
        public int GetFishCount() { return fishCount; }
        public void SetFishCount(int value) { fishCount = value; }
        public int GetLevelTargetFish() { return targetFish; }
        /// <summary>
        /// fishCount starts at the target; Fish.OnHit lowers it by one for each fish caught.
        /// </summary>
        public void SetLevelTargetFish(int value) { targetFish = fishCount = value; }
        public int GetPuzzleIndex() { return puzzleIndex; }
        /// <summary>
        /// A negative index means no puzzle, so it counts as resolved at once; an index of 0 or
        /// more starts unresolved.
        /// </summary>
        public void SetPuzzleIndex(int value) { puzzleIndex = value; puzzleResolved = value < 0; }
        public bool GetPuzzleResolved() { return puzzleResolved; }
        public void SetPuzzleResolved(bool value) { puzzleResolved = value; }
        public int getComboHits() { return comboHits; }
        public void setComboHits(int value) { comboHits = value; }
        public int getTotalBlocks() { return totalBlocks; }

        /// <summary>
        /// Columns are the first dimension of map and rows the second, matching the [column, row]
        /// indexing used throughout.
        /// </summary>
        public int GetColumns() { return map.GetLength(0); }
        public int GetRows() { return map.GetLength(1); }

        bool IsInBoard(int column, int row)
        {
            return column >= 0 && row >= 0 && column < GetColumns() && row < GetRows();
        }

        public int getLevelMapItemAtLocation(int column, int row)
        {
            // An off-board read gives code 0, which TakesFruit and IsCellLocked treat as neither a
            // fruit cell nor a locked one.
            return IsInBoard(column, row) ? map[column, row] : 0;
        }

        public void setLevelMapItemAtLocation(int column, int row, int code)
        {
            if (IsInBoard(column, row)) map[column, row] = code;
        }

        public Fruit getFruitAtLocation(int column, int row)
        {
            return IsInBoard(column, row) ? fruits[column, row] : null;
        }

        public void setFruitLocation(int column, int row, Fruit fruit)
        {
            if (IsInBoard(column, row)) fruits[column, row] = fruit;
        }

        public GameObject getGameObjectAtLocation(int column, int row)
        {
            return IsInBoard(column, row) ? gameObjects[column, row] : null;
        }

        public void setGameObjectLocation(int column, int row, GameObject item)
        {
            if (IsInBoard(column, row)) gameObjects[column, row] = item;
        }

        public GameObject getGhostAtLocation(int column, int row)
        {
            return IsInBoard(column, row) ? ghosts[column, row] : null;
        }

        public void setGhostLocation(int column, int row, GameObject ghost)
        {
            if (IsInBoard(column, row)) ghosts[column, row] = ghost;
        }

        /// <summary>
        /// A cell takes a fruit when its code is a fruit code (1 to 19) or a web over a fruit (53).
        /// </summary>
        bool TakesFruit(int column, int row)
        {
            int code = getLevelMapItemAtLocation(column, row);
            return (code >= 1 && code <= 19) || code == 53;
        }

        public bool IsCellEmpty(int column, int row)
        {
            // AllowDropFruit uses this on the top row.
            return TakesFruit(column, row) && getFruitAtLocation(column, row) == null;
        }

        public bool IsCellLocked(int column, int row)
        {
            int code = getLevelMapItemAtLocation(column, row);
            // These codes also lie in TakesFruit's range, so such cells hold a fruit, but
            // GetFreeSlots skips them and AllowSideMove treats them as a barrier.
            return (code >= 10 && code <= 12) || code == 53;
        }

        public bool AllowDropFruit(int column)
        {
            // A new fruit can enter a column only when its top cell takes a fruit and has none in
            // it.
            return IsCellEmpty(column, GetRows() - 1);
        }

        /// <summary>
        /// A fruit may slide into a cell diagonally only when no fruit can fall into it from above,
        /// that is when a cell that takes no fruit, or a locked one, stands between it and the top.
        /// </summary>
        public bool AllowSideMove(int column, int row)
        {
            // Scans from the row above up to the top. For example, with a wall code at row 7,
            // AllowSideMove(c, 3) is true; if every cell above holds an unlocked fruit code, it is
            // false.
            for (int i = row + 1; i < GetRows(); i++)
            {
                if (!TakesFruit(column, i) || IsCellLocked(column, i))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the lowest row that takes a fruit; it also gives 0 when no row does, so that case
        /// looks the same as a fruit cell at row 0.
        /// </summary>
        public int GetColumnFloor(int column)
        {
            for (int row = 0; row < GetRows(); row++)
            {
                if (TakesFruit(column, row))
                {
                    return row;
                }
            }
            return 0;
        }

        public bool isColumnLanded(int column)
        {
            for (int row = 0; row < GetRows(); row++)
            {
                // Empty cells count as landed, so an empty column is landed.
                Fruit fruit = fruits[column, row];
                if (fruit && !fruit.isFruitLanded())
                {
                    return false;
                }
            }
            return true;
        }

        public bool AllFruitsLanded()
        {
            for (int column = 0; column < GetColumns(); column++)
            {
                if (!isColumnLanded(column))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null for empty cells, destroyed fruits, rubies, cherries and vegetables, so
        /// these never start or extend a run.
        /// </summary>
        string MatchTag(int column, int row)
        {
            Fruit fruit = getFruitAtLocation(column, row);
            if (!fruit || fruit.isDestroyed() || fruit.tag == "ruby" || fruit.tag == "Cherries" || fruit.tag == "vegetable")
            {
                return null;
            }
            return fruit.tag;
        }

        /// <summary>
        /// Every horizontal and vertical run of three or more fruits of one tag, each run's points
        /// in board order, the longest run first.
        /// </summary>
        public List<List<MatchPoint>> findBestMatch()
        {
            List<List<MatchPoint>> matches = new List<List<MatchPoint>>();
            for (int row = 0; row < GetRows(); row++)
            {
                // The lambda turns an index along the line into a cell, so one scan serves both
                // rows and columns.
                AddRuns(matches, GetColumns(), i => new MatchPoint(i, row));
            }
            for (int column = 0; column < GetColumns(); column++)
            {
                AddRuns(matches, GetRows(), i => new MatchPoint(column, i));
            }

            List<List<MatchPoint>> sorted = new List<List<MatchPoint>>();
            // Runs are bucketed by length, from the longest possible down to 3. Within one length
            // they keep scan order, with all horizontal runs before vertical ones. A cell where a
            // horizontal and a vertical run cross appears in both.
            for (int length = Mathf.Max(GetColumns(), GetRows()); length >= 3; length--)
            {
                sorted.AddRange(matches.FindAll(match => match.Count == length));
            }
            return sorted;
        }

        void AddRuns(List<List<MatchPoint>> matches, int length, System.Func<int, MatchPoint> point)
        {
            int start = 0;
            // i runs up to length, and i == length acts as a sentinel that flushes the last run.
            // With tags A A A B along 4 cells, i=1 and i=2 continue; at i=3, B differs and 3-0 >=
            // 3, so cells 0 to 2 are added and start becomes 3; at i=4 the sentinel ends a run of
            // one, which is dropped.
            for (int i = 1; i <= length; i++)
            {
                MatchPoint first = point(start);
                string tag = MatchTag(first.column, first.row);
                MatchPoint current = i < length ? point(i) : null;
                if (current != null && tag != null && MatchTag(current.column, current.row) == tag)
                {
                    continue;
                }
                // A run that begins on a null-tag cell is never kept, and start moves past such
                // cells one at a time.
                if (tag != null && i - start >= 3)
                {
                    List<MatchPoint> run = new List<MatchPoint>();
                    for (int k = start; k < i; k++)
                    {
                        run.Add(point(k));
                    }
                    matches.Add(run);
                }
                start = i;
            }
        }

        bool IsMovable(Fruit fruit)
        {
            // Unity's bool conversion treats a missing or destroyed object as false; fruits
            // flagged destroyed or locked cannot take part in a swap.
            return fruit && !fruit.isDestroyed() && !fruit.isLocked();
        }

        /// <summary>
        /// A move that works: a ruby and a neighbour, or two neighbouring jugs (two entries); else the
        /// fruit to move, the fruit it swaps with, and the two fruits it then makes a run with.
        /// Empty when there is no move.
        /// </summary>
        public List<Fruit> getHint()
        {
            // Offsets as (column, row): right, left, up, down.
            int[,] directions = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
            foreach (Fruit fruit in GetAllFruits())
            {
                // Putting IsMovable(fruit) in the loop condition skips unmovable fruits entirely.
                for (int d = 0; d < 4 && IsMovable(fruit); d++)
                {
                    Fruit other = getFruitAtLocation(fruit.column + directions[d, 0], fruit.row + directions[d, 1]);
                    // This first pass over the whole board takes priority: a ruby next to any
                    // non-vegetable, or two adjacent fruits with powerUp 2.
                    if (IsMovable(other) && ((fruit.tag == "ruby" && !other.IsVegetable) || (fruit.powerUp == 2 && other.powerUp == 2)))
                    {
                        return new List<Fruit> { fruit, other };
                    }
                }
            }

            foreach (Fruit fruit in GetAllFruits())
            {
                string tag = MatchTag(fruit.column, fruit.row);
                // This second pass runs only when the first found no special swap, and only for
                // fruits with a match tag.
                for (int d = 0; d < 4 && tag != null && IsMovable(fruit); d++)
                {
                    int column = fruit.column + directions[d, 0];
                    int row = fruit.row + directions[d, 1];
                    Fruit other = getFruitAtLocation(column, row);
                    if (!IsMovable(other))
                    {
                        continue;
                    }
                    // Pairs of cells that make a run of three with the moved fruit at (column, row):
                    // two on one side, or one on each side, along both axes.
                    int[,] pairs = { { -2, 0, -1, 0 }, { -1, 0, 1, 0 }, { 1, 0, 2, 0 }, { 0, -2, 0, -1 }, { 0, -1, 0, 1 }, { 0, 1, 0, 2 } };
                    for (int p = 0; p < 6; p++)
                    {
                        Fruit a = getFruitAtLocation(column + pairs[p, 0], row + pairs[p, 1]);
                        Fruit b = getFruitAtLocation(column + pairs[p, 2], row + pairs[p, 3]);
                        // For example, fruit A at (2,3) moving right to (3,3): pair {1,0,2,0}
                        // checks (4,3) and (5,3), and if both are A it returns A, the fruit at
                        // (3,3), and those two. Pair {-2,0,-1,0} would check (1,3) and (2,3), but
                        // (2,3) is the moved fruit itself, which the a != fruit and b != fruit
                        // tests exclude.
                        if (a && b && a != fruit && b != fruit && MatchTag(a.column, a.row) == tag && MatchTag(b.column, b.row) == tag)
                        {
                            return new List<Fruit> { fruit, other, a, b };
                        }
                    }
                }
            }
            // Callers get an empty list, never null, when no move exists.
            return new List<Fruit>();
        }

        /// <summary>
        /// Counts unlocked fruit cells whether or not a fruit is in them.
        /// </summary>
        public int GetFreeSlots()
        {
            int count = 0;
            for (int column = 0; column < GetColumns(); column++)
            {
                for (int row = 0; row < GetRows(); row++)
                {
                    if (TakesFruit(column, row) && !IsCellLocked(column, row))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Off-board and empty cells add nothing. Without diagonals, the order is left, below,
        /// above, right, and this decides which neighbour Coral's Spread tries first.
        /// </summary>
        public List<Fruit> getNeighborFruits(int column, int row, bool diagonal)
        {
            List<Fruit> neighbors = new List<Fruit>();
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if ((x != 0 || y != 0) && (diagonal || x == 0 || y == 0))
                    {
                        Fruit fruit = getFruitAtLocation(column + x, row + y);
                        if (fruit)
                        {
                            neighbors.Add(fruit);
                        }
                    }
                }
            }
            return neighbors;
        }

        /// <summary>
        /// Collects fruits column by column, bottom row up, so for getHint and getFirstItem "first"
        /// means leftmost, then lowest.
        /// </summary>
        public List<Fruit> GetAllFruits()
        {
            List<Fruit> all = new List<Fruit>();
            for (int column = 0; column < GetColumns(); column++)
            {
                for (int row = 0; row < GetRows(); row++)
                {
                    if (fruits[column, row])
                    {
                        all.Add(fruits[column, row]);
                    }
                }
            }
            return all;
        }

        /// <summary>
        /// The first fruit with a power-up when special is set, else the first plain fruit.
        /// </summary>
        public Fruit getFirstItem(bool special)
        {
            foreach (Fruit fruit in GetAllFruits())
            {
                if (fruit.isDestroyed())
                {
                    continue;
                }
                // Destroyed fruits are skipped, and null is returned when none qualifies.
                if (special ? fruit.powerUp > 0 : fruit.powerUp == 0 && !fruit.isCherry() && !fruit.IsVegetable && !fruit.isBomb())
                {
                    return fruit;
                }
            }
            return null;
        }

        /// <summary>
        /// A random live fruit. free skips locked cells, cells with a creature, bombs, cherries,
        /// vegetables and rubies; plain skips power-ups. Null when there is none.
        /// </summary>
        public Fruit getRandomFruit(bool free, bool plain)
        {
            List<Fruit> candidates = GetAllFruits().FindAll(fruit =>
                !fruit.isDestroyed() && fruit.gameObject.activeSelf
                && (!free || (!fruit.isLocked() && !getGhostAtLocation(fruit.column, fruit.row) && !fruit.isBomb() && !fruit.isCherry() && !fruit.IsVegetable && fruit.tag != "ruby"))
                && (!plain || fruit.powerUp == 0));
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to
            // Count-1 can be picked.
            return candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
        }

        public int getItemCountInMap(int code)
        {
            int count = 0;
            // foreach over a two-dimensional array visits every cell once.
            foreach (int item in map)
            {
                if (item == code)
                {
                    count++;
                }
            }
            return count;
        }

        public int GetCherriesCount()
        {
            return getItemCountInMap(5);
        }

        public int GetFanCount()
        {
            return getItemCountInMap(41) + getItemCountInMap(43);
        }

        /// <summary>
        /// Cells still holding a block, fan, spider or tarantula, plus the creatures on the board.
        /// </summary>
        public int getBlocksLeft()
        {
            int count = 0;
            for (int column = 0; column < GetColumns(); column++)
            {
                for (int row = 0; row < GetRows(); row++)
                {
                    int code = map[column, row];
                    // A cell with both a block code and a creature counts twice.
                    if (IsBlockCode(code) || (code >= 41 && code <= 43) || code == 52 || code == 55 || code == 56)
                    {
                        count++;
                    }
                    if (ghosts[column, row])
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Removes every object with a Puzzle component and sets its code to empty; fruits and
        /// creatures stay in place.
        /// </summary>
        public void removePuzzles()
        {
            for (int column = 0; column < GetColumns(); column++)
            {
                for (int row = 0; row < GetRows(); row++)
                {
                    GameObject item = gameObjects[column, row];
                    if (item && item.GetComponent<Puzzle>())
                    {
                        Object.Destroy(item);
                        gameObjects[column, row] = null;
                        map[column, row] = (int)Tile.TileType.empty;
                    }
                }
            }
        }
    }
}
