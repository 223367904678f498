/*
 * Writes an unfinished game into SavingData and reads it back. SaveGame stores each cell under its
 * own key, together with the size, the score, and the record and continue flags, and marks the
 * save available last. LoadGame restores the GUIController and WorldManager values and hands
 * WorldManager a grid of cell values. WipeSaveData clears only the available flag and leaves the
 * cell keys in place.
 */
using System;

namespace Obnerix
{
    /// <summary>
    /// Saves an unfinished game: the board, score, record flag and continue flag, so the game
    /// goes on after a restart.
    /// </summary>
    public class SaveGameProcess : MonoSingleton<SaveGameProcess>
    {
        public void SaveGame(WorldManager.Block[,] blocks)
        {
            // Rows are the first dimension and columns the second, the same order that LoadGame
            // builds its grid in.
            int rows = blocks.GetLength(0);
            int columns = blocks.GetLength(1);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    SavingData.SetData(BlockKey(row, column), blocks[row, column]._value);
                }
            }
            SavingData.SetData("SaveRows", rows);
            SavingData.SetData("SaveColumns", columns);
            SavingData.SetData("SaveScore", MonoSingleton<GUIController>.Instance.Score);
            SavingData.SetData("SaveIsRecord", MonoSingleton<GUIController>.Instance.IsRecord ? 1 : 0);
            SavingData.SetData("SaveContinueGame", MonoSingleton<WorldManager>.Instance._continueGame ? 1 : 0);
            SavingData.SetData("SaveIsAvailable", 1);
        }

        /// <summary>
        /// The field keeps its current size; saved cells outside it are dropped.
        /// </summary>
        public void LoadGame()
        {
            WorldManager worldManager = MonoSingleton<WorldManager>.Instance;
            MonoSingleton<GUIController>.Instance.Score = SavingData.GetData("SaveScore");
            MonoSingleton<GUIController>.Instance.IsRecord = SavingData.GetData("SaveIsRecord") == 1;
            worldManager._continueGame = SavingData.GetData("SaveContinueGame") == 1;

            int[,] blocksValue = new int[worldManager.FieldRows, worldManager.FieldColumns];
            // Example: a 6×5 save loaded into a 5×6 field copies rows 0–4 and columns 0–4, and
            // column 5 stays 0. When no size was saved, both Min give 0 and every cell stays 0; a
            // cell whose key is missing or fails its check also reads as 0.
            int rows = Math.Min(worldManager.FieldRows, SavingData.GetData("SaveRows"));
            int columns = Math.Min(worldManager.FieldColumns, SavingData.GetData("SaveColumns"));
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    blocksValue[row, column] = SavingData.GetData(BlockKey(row, column));
                }
            }
            worldManager.LoadField(blocksValue);
        }

        public void WipeSaveData()
        {
            SavingData.SetData("SaveIsAvailable", 0);
        }

        private static string BlockKey(int row, int column)
        {
            // Row 2, column 3 gives SaveBlock2_3; the underscore keeps cell 1,12 apart from cell
            // 11,2.
            return "SaveBlock" + row + "_" + column;
        }
    }
}
