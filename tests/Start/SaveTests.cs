/*
 * Tests of the Save that comes from a newly created game. They cover making a save file from the
 * base data on first run, reloading from disk while keeping flags held in memory, falling back
 * when the file cannot be parsed, and adding base minigames missing from an older save. Each test
 * gets its Save through StartSave. Tests that call StartSave twice share SaveFilePath, so the
 * second call reads what the first one wrote.
 */
using System.IO;
using core;
using shared;
using Xunit;

namespace Tests.Start
{
    public class SaveTests : Scene
    {
        /// <summary>
        /// Creates a game and advances one frame before handing back its Save; the tests expect the
        /// file to exist and the data to be loaded once that frame has run.
        /// </summary>
        private Save StartSave()
        {
            Save save = CreateGame().Save;
            Frames(1);
            return save;
        }

        [Fact]
        public void WithNoSaveFileOneIsMadeFromTheBase()
        {
            Save save = StartSave();

            Assert.True(File.Exists(SaveFilePath));
            Assert.False(save.saveData.DidPreviousSaveFail);
            Assert.Equal(4, save.saveData.Board.Players.Count);
            Assert.Equal("Ashe", save.saveData.Board.Players[0].Character);
            Assert.Empty(save.saveData.Flags);
            Assert.Empty(save.saveData.CustomControllerMaps);
            Assert.False(save.saveData.IsGameInProgress());
        }

        [Fact]
        public void SavedFlagsSurviveAReloadAndInMemoryFlagsAreKept()
        {
            Save save = StartSave();
            save.SetFlag("Saved", 2, true);
            save.saveData.Board.CurrentTurn = 3;
            // The file now holds turn 3 and the flag "Saved"; the flag set on the next line exists
            // only in memory.
            save.RequestSave();
            save.SetFlag("NotYetSaved", 1);

            // The turn comes back from the file while the flags already in memory are kept,
            // including the one that was never written.
            save.ReloadFromFileExceptFlags();

            Assert.Equal(2, save.TryGetFlag("Saved"));
            Assert.True(save.IsFlagSet("NotYetSaved"));
            Assert.Equal(3, save.saveData.Board.CurrentTurn);
            // A flag that was never set reads as null rather than 0.
            Assert.Null(save.TryGetFlag("Missing"));

            // A value of 0 counts as not set.
            save.SetFlag("NotYetSaved", 0);
            Assert.False(save.IsFlagSet("NotYetSaved"));
        }

        [Fact]
        public void InMemoryFlagsSurviveAReloadFromABrokenFile()
        {
            Save save = StartSave();
            save.SetFlag("NotYetSaved", 1);
            // Text that is not valid YAML, written over the save the game already made.
            File.WriteAllText(SaveFilePath, "Board: [unclosed\n  - : :");

            save.ReloadFromFileExceptFlags();

            // The parse failure is recorded in DidPreviousSaveFail instead of throwing, and the
            // flag in memory survives.
            Assert.True(save.saveData.DidPreviousSaveFail);
            Assert.True(save.IsFlagSet("NotYetSaved"));
        }

        [Fact]
        public void ABrokenSaveFileFallsBackToTheBase()
        {
            // The directory is created here because the file is written before any game exists to
            // create it.
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFilePath));
            File.WriteAllText(SaveFilePath, "Board: [unclosed\n  - : :");

            Save save = StartSave();

            Assert.True(save.saveData.DidPreviousSaveFail);
            Assert.Equal(4, save.saveData.Board.Players.Count);
        }

        [Fact]
        public void MinigamesNewInTheBaseAreAddedToAnOlderSave()
        {
            // This first game removes the first minigame and zeroes the weight of the next one,
            // then writes that older-looking save.
            Save first = StartSave();
            int allMinigames = first.saveData.MinigameList.Minigames.Count;
            first.saveData.MinigameList.Minigames.RemoveAt(0);
            first.saveData.MinigameList.Minigames[0].SelectionWeight = 0;
            first.RequestSave();

            Save save = StartSave();

            Assert.Equal(allMinigames, save.saveData.MinigameList.Minigames.Count);
            // The entry now at index 0 was the base's second entry, and it keeps its saved weight
            // of 0.
            Assert.Equal(0, save.saveData.MinigameList.Minigames[0].SelectionWeight);
            // The removed base entry is appended at the end of the list rather than restored to
            // its old position.
            Assert.Equal(YamlHandler.LoadYamlResource<Save.SaveData>("Save/save").MinigameList.Minigames[0].SceneName,
                         save.saveData.MinigameList.Minigames[allMinigames - 1].SceneName);
        }
    }
}
