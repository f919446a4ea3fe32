/*
 * Keeps the game's save state as YAML, both on disk and in memory. Start resolves the directory
 * and file and seeds the file from saveFileBase when it is absent. It then loads the file, resets
 * a finished board, and appends minigames the base file has but the save lacks. Other code reads
 * and changes saveData, mostly flags, and persists it with RequestSave, which writes a temporary
 * file and copies it over the save. DidPreviousSaveFail records whether the last load or save
 * failed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YamlDotNet.Serialization;

using core;
using input;
using audio;
using System.IO;
using board;

namespace shared
{
    public class Save : MonoBehaviour
    {
        /// <summary>
        /// The constructor gives Board and Flags starting values; MinigameList, AudioConfig and
        /// CustomControllerMaps stay null until set from YAML.
        /// </summary>
        public class SaveData
        {
            public SaveData()
            {
                Board = new BoardData();

                if (Flags == null)
                {
                    Flags = new Dictionary<string, double>();
                }
            }

            public bool DidPreviousSaveFail { get; set; }

            public BoardData Board { get; private set; }
            public MinigameDataSet MinigameList { get; private set; }
            public CurrentAudioMaster.AudioConfig AudioConfig { get; private set; }

            public Dictionary<string, SavedRemapping>
                CustomControllerMaps{ get; private set; }

            public Dictionary<string, double> Flags { get; private set; }

            public BoardData GetDefaultBoard()
            {
                return Board;
            }

            public bool IsGameInProgress()
            {
                // A game counts as in progress in a board, a minigame sequence or a lone minigame.
                return Board.IsInBoard() || Board.IsInMinigameSequence() || Board.IsInMinigameOnly();
            }
        }

        [SerializeField, Tooltip("Base save file. If a save file doesn't exist, this is copied to the save location.")]
        TextAsset saveFileBase;

        [SerializeField, Tooltip("If left empty, the default save location will be used.")]
        string saveFileAssetDirectory;

        string saveFilePath;

        public SaveData saveData { get; set; }

        public void Start()
        {
            // An empty field falls back to a "Save" folder under Application.persistentDataPath;
            // the file is save.yaml inside the chosen folder.
            saveFileAssetDirectory = string.IsNullOrEmpty(saveFileAssetDirectory)
                ? Path.Combine(Application.persistentDataPath, "Save")
                : saveFileAssetDirectory;
            saveFilePath = Path.Combine(saveFileAssetDirectory, "save.yaml");

            if (!Directory.Exists(saveFileAssetDirectory))
            {
                core.Logger.Warning("No existing save directory! Creating it at " + saveFileAssetDirectory);
                Directory.CreateDirectory(saveFileAssetDirectory);
            }

            if (!File.Exists(saveFilePath))
            {
                core.Logger.Warning("No existing save file! Creating new file at " + saveFilePath);
                using (StreamWriter sw = File.CreateText(saveFilePath))
                {
                    sw.Write(saveFileBase.text);
                }
            }

            ReloadFromFile();

            // A board whose game is already over is reset at load, so play does not resume into a
            // finished game.
            if (saveData.Board.IsInBoard() && saveData.Board.IsGameOver())
            {
                saveData.Board.Reset();
            }

            //refresh in case new minigames have been added to save

            SaveData defaultData = YamlHandler.LoadYamlResource<SaveData>(saveFileBase);
            // The merge runs only when the base file lists more minigames than the save, and
            // entries are matched by SceneName. Example: base has 5 and save has 3, so the 3 saved
            // scene names are collected, the 2 missing base entries are appended, and the result
            // is saved.
            if (defaultData.MinigameList.Minigames.Count > saveData.MinigameList.Minigames.Count)
            {
                List<string> scenesAlreadyAccessible = new List<string>();
                for (int i = 0; i < saveData.MinigameList.Minigames.Count; ++i)
                {
                    scenesAlreadyAccessible.Add(saveData.MinigameList.Minigames[i].SceneName);
                }

                for (int i = 0; i < defaultData.MinigameList.Minigames.Count; ++i)
                {
                    if (scenesAlreadyAccessible.Contains(defaultData.MinigameList.Minigames[i].SceneName))
                    {
                        continue;
                    }

                    saveData.MinigameList.Minigames.Add(defaultData.MinigameList.Minigames[i]);
                }

                RequestSave();
            }
        }

        void ReloadFromFile()
        {
            try
            {
                // On a YAML parse error, the base asset is loaded instead and DidPreviousSaveFail
                // marks it; the file on disk stays as it was until the next save.
                saveData = YamlHandler.LoadYaml<SaveData>(saveFilePath);
                saveData.DidPreviousSaveFail = false;
            }
            catch (YamlDotNet.Core.YamlException e)
            {
                core.Logger.Warning("Couldn't load save data. It might be overwritten by default contents on the next save request...\nYaml error:\n"
                               + e.Message + "\n" + e.InnerException);
                saveData = YamlHandler.LoadYamlResource<SaveData>(saveFileBase);
                saveData.DidPreviousSaveFail = true;
            }
        }

        public void ReloadFromFileExceptFlags()
        {
            // Flags are copied out first because the reload replaces saveData; whichever data then
            // loads has its flags swapped for these in-memory ones.
            Dictionary<string, double> flags = new Dictionary<string, double>(saveData.Flags);
            try
            {
                saveData = YamlHandler.LoadYaml<SaveData>(saveFilePath);
                saveData.Flags.Clear();
                foreach (KeyValuePair<string, double> flag in flags)
                {
                    saveData.Flags.Add(flag.Key, flag.Value);
                }
                saveData.DidPreviousSaveFail = false;
            }
            catch (YamlDotNet.Core.YamlException e)
            {
                core.Logger.Warning("Couldn't load save data. It might be overwritten by default contents on the next save request...\nYaml error:\n"
                               + e.Message + "\n" + e.InnerException);
                saveData = YamlHandler.LoadYamlResource<SaveData>(saveFileBase);
                saveData.Flags.Clear();
                foreach (KeyValuePair<string, double> flag in flags)
                {
                    saveData.Flags.Add(flag.Key, flag.Value);
                }
                saveData.DidPreviousSaveFail = true;
            }
        }

        public void RequestSave()
        {
            // Nothing is written while only a minigame is being played.
            if (saveData.Board.IsInMinigameOnly())
            {
                return;
            }

            try
            {
                // Writing to a uniquely named temporary file and then copying it over save.yaml
                // means a failed serialization leaves the existing save untouched.
                string tempSavePath = Path.Combine(saveFileAssetDirectory, string.Format("save_{0}.yaml", System.Guid.NewGuid()));
                YamlHandler.SaveYaml(saveData, tempSavePath);

                File.Copy(tempSavePath, saveFilePath, true);
                File.Delete(tempSavePath);

                // Reached only when all three file steps succeed; any exception jumps to the
                // catch, which sets the flag to true and keeps saveData as it is.
                saveData.DidPreviousSaveFail = false;
            }
            catch (Exception)
            {
                //no good! we'll remember we've failed the save process so as to keep the in-game experience unchanged
                saveData.DidPreviousSaveFail = true;
            }
        }

        /// <summary>
        /// Adds or overwrites the flag; without forceImmediateSave it reaches disk only with the
        /// next RequestSave.
        /// </summary>
        public void SetFlag(string name, double value, bool forceImmediateSave = false)
        {
            if (!saveData.Flags.ContainsKey(name))
            {
                saveData.Flags.Add(name, value);
            }
            else
            {
                saveData.Flags[name] = value;
            }

            if (forceImmediateSave)
            {
                RequestSave();
            }
        }

        public double? TryGetFlag(string name)
        {
            if (!saveData.Flags.ContainsKey(name))
            {
                return null;
            }
            else
            {
                return saveData.Flags[name];
            }
        }

        public bool IsFlagSet(string name)
        {
            double? value = TryGetFlag(name);
            // Missing, zero or negative values all count as unset; 0.5, for example, counts as
            // set.
            return value != null && value > 0;
        }
    }
}
