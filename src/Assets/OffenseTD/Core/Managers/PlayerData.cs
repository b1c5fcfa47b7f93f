/*
 * Keeps the player's progress, currencies, flags and graphics settings on one persistent scene
 * object and round-trips them through a binary file in the persistent data path. Save copies each
 * field into a GameData instance and serializes it. Load reads the file back through
 * SaveDataBinder, which rejects any type outside a fixed list, and copies each value onto the same
 * fields. GameData and the small serializable record classes below are the shapes stored in the
 * file, so Save, Load and GameData have to name the same fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Assets.OffenseTD.Core.Managers
{
    public class PlayerData : MonoBehaviour
    {
        /// <summary>
        /// Other scripts read and call through this static, so it stays null until a PlayerData has
        /// run Awake.
        /// </summary>
        public static PlayerData Data;

        /// <summary>
        /// Load replaces this list with the deserialized one, so references held elsewhere to the
        /// old list no longer see the saved data.
        /// </summary>
        public List<CompletedLevels> VisitedLevels = new List<CompletedLevels>();
        public List<BlueprintManager> Blueprints = new List<BlueprintManager>();

        public int OverallScore;
        public int CurrentUnlockedLevel;
        public int Credits;
        public int Tech;
        public int Crystals;
        /// <summary>
        /// The range only constrains the inspector slider; Load assigns the saved value as it is.
        /// </summary>
        [Range(1, 6)]
        public int CommandLevel;
        public StoredAbilities[] Abilities;
        public Challenges[] Challenges;
        public bool TutorialFinished;
        public bool AppRated;
        public bool AdsRemoved;
        public bool FirstTimeOfferCompleted;
        public bool FirstTwo = false;
        public bool SearchInfo = false;
        public bool HubInfo = false;
        public bool LowEnd = false;
        public bool PrivacyAccepted = false;

        /// <summary>
        /// Starts true, unlike the other flags, but a loaded save overwrites it.
        /// </summary>
        public bool Repair = true;

        [Header("Quality Levels")]
        public int QualityLevel;
        public int TextureLimit;
        public int AaLevel;
        public ShadowQuality Shadows;
        public ShadowResolution ShadowRes;
        public int LightCount;
        public bool ColorGrading;

        [Header("Specials")]
        public bool FirstSpecial;

        private void Awake()
        {
            // The first instance survives scene loads; any later copy, for example from reloading
            // the scene that holds it, destroys its own GameObject so only one stays.
            if (Data == null)
            {
                DontDestroyOnLoad(gameObject);
                Data = this;
            }
            else if (Data != null)
            {
                Destroy(gameObject);
            }
        }

        public void Save()
        {
            BinaryFormatter bf = new BinaryFormatter();
            // File.Create truncates an existing save, so each Save replaces the whole file rather
            // than appending to it.
            FileStream file = File.Create(Application.persistentDataPath + "/OffenseTD.dat");
            GameData data = new GameData();
            data.OverallScore = OverallScore;
            data.CurrentUnlockedLevel = CurrentUnlockedLevel;
            data.Credits = Credits;
            data.Tech = Tech;
            data.Crystals = Crystals;
            data.CommandLevel = CommandLevel;
            data.CompletedLevels = VisitedLevels;
            data.Blueprints = Blueprints;
            data.Abilities = Abilities;
            data.Challenges = Challenges;
            data.TutorialFinished = TutorialFinished;
            data.AppRated = AppRated;
            data.AdsRemoved = AdsRemoved;
            data.FirstTimeOfferCompleted = FirstTimeOfferCompleted;
            data.FirstTwo = FirstTwo;
            data.SearchInfo = SearchInfo;
            data.Repair = Repair;
            data.HubInfo = HubInfo;
            data.LowEnd = LowEnd;
            data.PrivacyAccepted = PrivacyAccepted;

            data.QualityLevel = QualityLevel;
            data.TextureLimit = TextureLimit;
            data.AaLevel = AaLevel;
            data.Shadows = Shadows;
            data.ShadowRes = ShadowRes;
            data.LightCount = LightCount;
            data.ColorGrading = ColorGrading;

            data.FirstSpecial = FirstSpecial;

            // The finally closes the stream even when serialization throws, so the file handle is
            // released either way.
            try { bf.Serialize(file, data); }
            finally { file.Close(); }
        }

        /// <summary>
        /// Does nothing when no save file exists, leaving the values set in the inspector as the
        /// starting state. A corrupt file or a disallowed type throws out of Deserialize before any
        /// field is assigned; the file is closed either way, so the next Save can replace it.
        /// </summary>
        public void Load()
        {
            if (File.Exists(Application.persistentDataPath + "/OffenseTD.dat"))
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Types named in the stream are resolved through this binder; any type outside its
                // list aborts Deserialize with a SerializationException.
                bf.Binder = new SaveDataBinder();
                FileStream file = File.Open(Application.persistentDataPath + "/OffenseTD.dat", FileMode.Open);
                GameData data;
                try { data = (GameData)bf.Deserialize(file); }
                finally { file.Close(); }
                OverallScore = data.OverallScore;
                CurrentUnlockedLevel = data.CurrentUnlockedLevel;
                Credits = data.Credits;
                Tech = data.Tech;
                Crystals = data.Crystals;
                CommandLevel = data.CommandLevel;
                // The deserialized lists and arrays are taken over directly, replacing whatever
                // the inspector had assigned.
                VisitedLevels = data.CompletedLevels;
                Blueprints = data.Blueprints;
                Abilities = data.Abilities;
                Challenges = data.Challenges;
                TutorialFinished = data.TutorialFinished;
                AppRated = data.AppRated;
                AdsRemoved = data.AdsRemoved;
                FirstTimeOfferCompleted = data.FirstTimeOfferCompleted;
                FirstTwo = data.FirstTwo;
                SearchInfo = data.SearchInfo;
                Repair = data.Repair;
                HubInfo = data.HubInfo;
                LowEnd = data.LowEnd;
                PrivacyAccepted = data.PrivacyAccepted;

                QualityLevel = data.QualityLevel;
                TextureLimit = data.TextureLimit;
                AaLevel = data.AaLevel;
                Shadows = data.Shadows;
                ShadowRes = data.ShadowRes;
                LightCount = data.LightCount;
                ColorGrading = data.ColorGrading;

                FirstSpecial = data.FirstSpecial;
            }
        }
    }

    /// <summary>
    /// Restricts what Load's BinaryFormatter may create to the save-data types listed below.
    /// </summary>
    internal sealed class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Matched by exact Type identity through Array.IndexOf, so a type must appear here itself;
        /// a subclass or another generic instantiation is refused.
        /// </summary>
        private static readonly System.Type[] AllowedTypes =
        {
            typeof(GameData),
            typeof(CompletedLevels),
            typeof(CompletedLevels.ThreatLevels),
            typeof(BlueprintManager),
            typeof(StoredAbilities),
            typeof(Challenges),
            typeof(ShadowQuality),
            typeof(ShadowResolution),
            typeof(List<CompletedLevels>),
            typeof(List<BlueprintManager>)
        };

        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // The assembly-qualified name is tried first; if it does not resolve, the bare name is
            // tried, which Type.GetType looks up in the calling assembly and mscorlib.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
            if (type == null)
            {
                type = System.Type.GetType(typeName);
            }
            System.Type checkedType = type;
            // Arrays are unwrapped to their element type, so StoredAbilities[] or a jagged
            // StoredAbilities[][] passes because StoredAbilities is listed.
            while (checkedType != null && checkedType.IsArray)
            {
                checkedType = checkedType.GetElementType();
            }
            // A name that resolves to nothing also ends here, so an unknown type fails the load
            // instead of binding to null.
            if (checkedType == null || System.Array.IndexOf(AllowedTypes, checkedType) < 0)
            {
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
            // Returns the resolved type, not the unwrapped element type, so arrays keep their
            // rank.
            return type;
        }
    }

    /// <summary>
    /// Serializable mirror of PlayerData's saved fields; BinaryFormatter stores fields under their
    /// names, so renaming one here changes the file format.
    /// </summary>
    [System.Serializable]
    public class GameData
    {
        public int OverallScore;
        public int CurrentUnlockedLevel;
        public int Credits;
        public int Tech;
        public int Crystals;
        public int CommandLevel;
        /// <summary>
        /// Holds PlayerData.VisitedLevels under a different name.
        /// </summary>
        public List<CompletedLevels> CompletedLevels;
        public List<BlueprintManager> Blueprints;
        public StoredAbilities[] Abilities;
        public Challenges[] Challenges;
        public bool TutorialFinished;
        public bool AppRated;
        public bool AdsRemoved;
        public bool FirstTimeOfferCompleted;
        public bool FirstTwo;
        public bool SearchInfo;
        public bool Repair;
        public bool HubInfo;
        public bool LowEnd;
        public bool PrivacyAccepted;

        public int QualityLevel;
        public int TextureLimit;
        public int AaLevel;
        public ShadowQuality Shadows;
        public ShadowResolution ShadowRes;
        public int LightCount;
        public bool ColorGrading;

        public bool FirstSpecial;
    }

    [System.Serializable]
    public class CompletedLevels
    {
        public string Name;
        public int Index;
        public string TargetName;
        public ThreatLevels Threat;
        public bool Completed;
        public int ScoreAchieved;
        /// <summary>
        /// The range only constrains inspector editing; code can store any int.
        /// </summary>
        [Range(0, 2)]
        public int ScoreStatus;

        public CompletedLevels(string name, bool completed)
        {
            Name = name;
            Completed = completed;
        }

        /// <summary>
        /// The cast converts Levels.LevelInfo.ThreatLevels by numeric value onto None = 0 through
        /// Extreme = 4 here; a value beyond 4 is kept as an unnamed number.
        /// </summary>
        public void SaveLevelData(string targetName, Levels.LevelInfo.ThreatLevels threat)
        {
            TargetName = targetName;
            Threat = (ThreatLevels)threat;
        }

        public enum ThreatLevels
        {
            None,
            Low,
            Medium,
            High,
            Extreme
        }
    }

    [System.Serializable]
    public class BlueprintManager
    {
        public string BlueprintName;
        public bool Acquired;

        public BlueprintManager(string name, bool acquired)
        {
            BlueprintName = name;
            Acquired = acquired;
        }
    }

    [System.Serializable]
    public class StoredAbilities
    {
        public string Name;
        public int Amount;
    }

    /// <summary>
    /// Not a field type of GameData, so Save does not write it, and SaveDataBinder would refuse it
    /// on Load.
    /// </summary>
    [System.Serializable]
    public class LogManager
    {
        public int LogNumber;
        public bool Acquired;
        [TextArea]
        public string Log;

        public LogManager(int number, bool acquired, string log)
        {
            LogNumber = number;
            Acquired = acquired;
            Log = log;
        }
    }

    [System.Serializable]
    public class Challenges
    {
        public string Name;
        public int Index;
        public int Score;
        public bool FinishedOnce;

        /// <summary>
        /// Overwrites both values as given, so FinishedOnce can go back to false.
        /// </summary>
        public void SetValues(int score, bool finished)
        {
            Score = score;
            FinishedOnce = finished;
        }
    }
}
