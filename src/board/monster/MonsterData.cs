using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using core;
using shared;

namespace board.monster
{
    /// <summary> 
    /// Shared monster stat data, loaded from yaml resources and cached by monster name. Runtime state for a monster
    /// in play is held by MonsterInstanceData.
    /// </summary> 
    public class MonsterData
    {
        public MonsterData() { }

        public string Name { get; private set; }
        public string IconResourcesPath { get; private set; }
        public int BaseHappiness { get; private set; }
        public List<string> TypesToScore { get; private set; }
        public float HeightMultiplier { get; private set; }
        public float HeightPivot { get; private set; }
        /// <summary>
        /// The cache is keyed by Name, so two stats files with the same Name make Dictionary.Add
        /// throw during load.
        /// </summary>
        private static Dictionary<string, MonsterData> cachedMonsterData_s = new Dictionary<string, MonsterData>();
        // This is set to true when monster data is loaded, and back to false once modifications have been applied,
        // so that modifications are only applied once per load.
        private static bool canMonsterDataBeModified = false;
        public static bool CanMonsterDataBeModified { private get { return canMonsterDataBeModified; } set { canMonsterDataBeModified = value; } }

        /// <summary>
        /// Applies each override only once per load. A happiness of 0 or less, or an empty type
        /// list, leaves that field unchanged.
        /// </summary>
        public static void ModifyMonsterData(List<BoardStored.MonsterToModify> modifications)
        {
            if(!canMonsterDataBeModified)
            {
                return;
            }
            for(int modInd = 0; modInd < modifications.Count; modInd++)
            {
                var monster = modifications[modInd];
                // GetMonster throws for an unknown name, which stops any remaining modifications.
                var original = GetMonster(monster.Name);
                if(monster.BaseHappiness > 0)
                {
                    original.BaseHappiness = monster.BaseHappiness;
                }
                if(monster.TypesToScore != null && monster.TypesToScore.Count > 0)
                {
                    // The list is updated in place rather than replaced, so holders of the same
                    // list see the change.
                    original.TypesToScore.Clear();
                    original.TypesToScore.AddRange(monster.TypesToScore);
                }
            }
            canMonsterDataBeModified = false;
        }

        public static void LoadMonsterData(string monsterBaseResourcesDirPath = "Monster")
        {
            //we're gonna reload them anyway since we're working with data
            //and will merge with mod data set stuff
            cachedMonsterData_s.Clear();
            //load them
            var monsterData = Resources.LoadAll<TextAsset>(monsterBaseResourcesDirPath);
            for (int i = 0; i < monsterData.Length; i++)
            {
                // Only text assets whose name contains "stats" are parsed as monster data.
                if (monsterData[i].name.Contains("stats"))
                {
                    var mData = YamlHandler.LoadYamlResource<MonsterData>(monsterData[i]);
                    cachedMonsterData_s.Add(mData.Name, mData);
                }
            }

            canMonsterDataBeModified = true;
        }

        /// <summary>
        /// Gets a monster by name. Names are defined in external data yaml files; this throws an ArgumentException 
        /// if no monster with that name was loaded. 
        /// </summary>
        public static MonsterData GetMonster(string monsterName)
        {
            if (cachedMonsterData_s.Count == 0)
            {
                //this path -could- be provided but I doubt it'll ever happen
                LoadMonsterData();
            }
            if (!cachedMonsterData_s.ContainsKey(monsterName))
            {
                throw new ArgumentException(string.Format("Monster {0} had no preloaded StatsData.", monsterName)); 
            }
            return cachedMonsterData_s[monsterName];
        }
       
        /// <summary>
        /// Returns up to count random monsters, skipping excluded names and, unless asked for,
        /// Unicoon. The result can be shorter if too few remain.
        /// </summary>
        public static List<MonsterInstanceData> GetRandomMonsters(int count, List<string> monstersExcluded, bool shouldIncludeUnicoon)
        {
            if (cachedMonsterData_s.Count == 0)
            {
                LoadMonsterData();
            }
           
            if (monstersExcluded == null)
            {
                monstersExcluded = new List<string>();
            }
            // Without exclusions, count + 1 entries are taken, leaving one spare in case Unicoon
            // is drawn and skipped. With exclusions, all entries are shuffled so skipped names can
            // be replaced.
            var uniqueMons = cachedMonsterData_s.SelectUniqueRandomEntries().Take(monstersExcluded.Count > 0 ? cachedMonsterData_s.Count : count + 1);
            List<MonsterInstanceData> monstersOut = new List<MonsterInstanceData>();
            foreach (var monster in uniqueMons)
            {
                //probably not optimal but works and we load pretty rarely
                if (monster.Name.Equals("Unicoon") && !shouldIncludeUnicoon)
                {
                    continue;
                }
                if (!monstersExcluded.Contains(monster.Name))
                {
                    monstersOut.Add(new MonsterInstanceData(monster));
                    count--;
                }
                if (count <= 0)
                {
                    break;
                }
            }
            return monstersOut;
        }
    }
}
