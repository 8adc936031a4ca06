/*
 * Gives the data file its shape (Root with the game, level and skin entries) and keeps the
 * player's state of each entry as a record stored in PlayerPrefs as JSON. An entry's record is
 * read on first use of record and cached. SaveContext writes it back. LevelData hands itself to
 * its record on load, so IsOpened can look up the level before it through
 * DataContainer<Root>.Data.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Data
{
    public class Root
    {
        public GameData gameData;
        public LevelData[] levelData;
        public SkinData[] skinData;
    }

    /// <summary>
    /// An entry of the data file; its record is the player's state of the entry, kept in PlayerPrefs
    /// under key and written by SaveContext.
    /// </summary>
    public abstract class Entry<T> where T : class, new()
    {
        public string key;
        /// <summary>
        /// Cached after the first read, so later changes to the PlayerPrefs key are not seen by
        /// this entry.
        /// </summary>
        T rec;

        public T record { get { return rec ?? (rec = Load()); } }

        protected virtual T Load()
        {
            string saved = PlayerPrefs.GetString(key, string.Empty);
            // A key never saved reads as the empty default, so the entry starts from a fresh new
            // T().
            return saved == string.Empty ? new T() : JsonSerializer.Deserialize<T>(saved);
        }

        public void SaveContext()
        {
            // Goes through record, so saving an entry never read first loads it and writes it back
            // unchanged.
            PlayerPrefs.SetString(key, JsonSerializer.Serialize(record));
            PlayerPrefs.Save();
        }
    }

    public class GameData : Entry<GameRecord> { }

    public class GameRecord
    {
        /// <summary>
        /// Record members are public properties because System.Text.Json serializes those by
        /// default and skips public fields.
        /// </summary>
        public bool isLevelMode { get; set; }
        public bool isInfiniteMode { get; set; }
        public bool isClearTutorialRule { get; set; }
        public bool isClearTutorialBonus { get; set; }
        public bool isPurchasedInfiniteMode { get; set; }
        public int infScore { get; set; }
        public int infBooster { get; set; }
        public int infBestScore { get; set; }
        public int infBestLevel { get; set; }
    }

    public class LevelData : Entry<LevelRecord>
    {
        public int index;
        public int colorCount;
        public int emptyProbability;
        public int[] timeToGet;
        public int[] tileInfo;

        protected override LevelRecord Load()
        {
            // level is an internal field, which System.Text.Json leaves out, so the back-reference
            // is never written to the saved JSON.
            LevelRecord r = base.Load();
            r.level = this;
            return r;
        }
    }

    public class LevelRecord
    {
        internal LevelData level;
        public bool Cleared { get; set; }
        public bool IsPerfect { get; set; }
        public int Grade { get; set; }
        public int BestScore { get; set; }

        /// <summary>The first level, and every level after a cleared one.</summary>
        [JsonIgnore]
        public bool IsOpened
        {
            // Relies on levelData being ordered by index: for index 3 the level opens once
            // levelData[2].record.Cleared is true.
            get { return level.index == 0 || DataContainer<Root>.Data.levelData[level.index - 1].record.Cleared; }
        }
    }

    public class SkinData : Entry<SkinRecord>
    {
        public int index;
        public string name;
        public int cost;
        public string sound;
        public int blind;
        public int order;
    }

    public class SkinRecord
    {
        public bool IsPurchased { get; set; }
    }
}
