/*
 * Loads enemy AI tuning values from a JSON text asset into a singleton that is built on first use,
 * then answers threshold and priority questions from that data. The constructor parses the text
 * with MiniJSON and passes each sub-object down a tree of nested private classes. Each class
 * checks its keys, turns integer percentages into 0–1 floats, and converts operator strings into
 * comparison delegates through GetComparisonOperation. The public methods forward through
 * PlayerData (summon counts, special and crunch checks, crisis test) or CharacterData (target
 * priorities, defense-mode terms) to the leaf that holds the value. Nothing shown writes to the
 * parsed data after construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThinkingEnemyData
{
    /// <summary>
    /// Holds the single instance once it is built. An instance whose load failed part-way is stored
    /// here too, so the asset is never read again.
    /// </summary>
    private static ThinkingEnemyData m_instance;
    public static ThinkingEnemyData instance
    {
        get
        {
            // The instance is built lazily on first access. After that, every caller gets the same
            // object, whether or not parsing succeeded.
            if( m_instance == null )
            {
                m_instance = Instantiate();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Unity Resources path, relative to a Resources folder and without a file extension. The
    /// nested classes also reuse it in their error messages to name the source file.
    /// </summary>
    private static string Path = "PreIn/Text/EnemyThinking";
    private static string ThinkingPlayerKey = "ThinkingEnemyPlayer";
    private static string ThinkingCharacterKey = "ThinkingEnemyCharacter";



    private PlayerData m_player;
    private CharacterData m_character;



    private ThinkingEnemyData()
    {
        // Resources.Load returns null when no asset exists at the path. The early return then
        // leaves both m_player and m_character null.
        TextAsset dataFile = Resources.Load<TextAsset>(Path);
        if( dataFile == null )
        {
            Console.LogError("敵思考データファイルの読み込みに失敗！ : " + Path);
            return;
        }
        string jsonText = dataFile.text;
        // MiniJSON maps JSON objects to Dictionary<string, object>, arrays to List<object>, whole
        // numbers to long and decimals to double. This is why every numeric value below is read
        // with `as long?`: a value written with a decimal point reads as null.
        Dictionary<string, object> root = MiniJSON.Json.Deserialize(jsonText) as Dictionary<string, object>;
        if( root == null )
        {
            Console.LogError("敵思考データルートハッシュの取得に失敗！ : " + Path);
            return;
        }
        // Both top-level keys are checked before either is parsed, so a missing character section
        // stops the player section from being built as well.
        if( !root.ContainsKey(ThinkingPlayerKey) )
        {
            Console.LogError("ThinkingEnemyData キーがありません！ : " + ThinkingPlayerKey);
            return;
        }
        if( !root.ContainsKey(ThinkingCharacterKey) )
        {
            Console.LogError("ThinkingEnemyData キーがありません！ : " + ThinkingCharacterKey);
            return;
        }
        // PlayerData is built before the character section is cast. A non-object character value
        // therefore leaves m_player usable and m_character null.
        Dictionary<string, object> playerDictionary = root[ThinkingPlayerKey] as Dictionary<string, object>;
        if( playerDictionary == null )
        {
            Console.LogError("敵プレイヤー思考データハッシュの取得に失敗！ : " + Path);
            return;
        }
        m_player = new PlayerData(playerDictionary);
        Dictionary<string, object> characterDictionary = root[ThinkingCharacterKey] as Dictionary<string, object>;
        if( characterDictionary == null )
        {
            Console.LogError("敵キャラクター思考データハッシュの取得に失敗！ : " + Path);
            return;
        }
        m_character = new CharacterData(characterDictionary);
    }

    /// <summary>
    /// Only caller of the private constructor. It is reached solely through the instance getter.
    /// </summary>
    private static ThinkingEnemyData Instantiate()
    {
        return new ThinkingEnemyData();
    }

    /// <summary>
    /// At every call site shown, a_left is the live game value and a_right is the threshold read
    /// from the file, so "&lt;=" means "live value is at most the threshold".
    /// </summary>
    private delegate bool ComparisonOperation<Type>(Type a_left, Type a_right) where Type : IComparable;
    /// <summary>
    /// Maps operator text to one of the four generic comparers. There are three accepted spellings
    /// for each operator: a word, a symbol and a Japanese term. Type is inferred from the return
    /// type when the method group is converted. An unrecognised string is logged and returns null,
    /// and the owning field then stays null.
    /// </summary>
    private static ComparisonOperation<Type> GetComparisonOperation<Type>(string a_opString) where Type : IComparable
    {
        switch(a_opString)
        {
        case "following":
        case "<=":
        case "以下":
            return Following;
        case "lessthan":
        case "<":
        case "未満":
            return LessThan;
        case "ormore":
        case ">=":
        case "以上":
            return OrMore;
        case "morethan":
        case ">":
        case "超":
            return MoreThan;
        default:
            Console.LogError("無効な演算子判定文字列！ : " + a_opString);
            return null;
        }
    }
    /// <summary>
    /// IComparable here is the non-generic interface, so CompareTo receives a_right as object. Both
    /// operands always share Type, so the cast inside CompareTo matches.
    /// </summary>
    private static bool Following<Type>(Type a_left, Type a_right) where Type : IComparable
    {
        return (a_left.CompareTo(a_right) <= 0);
    }
    private static bool LessThan<Type>(Type a_left, Type a_right) where Type : IComparable
    {
        return (a_left.CompareTo(a_right) < 0);
    }
    private static bool OrMore<Type>(Type a_left, Type a_right) where Type : IComparable
    {
        return (a_left.CompareTo(a_right) >= 0);
    }
    private static bool MoreThan<Type>(Type a_left, Type a_right) where Type : IComparable
    {
        return (a_left.CompareTo(a_right) > 0);
    }

    /// <summary>
    /// Each public query below forwards unchanged to PlayerData or CharacterData. If the
    /// constructor returned before assigning the matching field, the call throws
    /// NullReferenceException.
    /// </summary>
    public int SummonNum(ThinkingEnemyCharacter.Type a_type, UnitData.SIZE a_size)
    {
        return m_player.SummonNum(a_type, a_size);
    }
    public int SummonNumCrisis(UnitData.SIZE a_size)
    {
        return m_player.SummonNumCrisis(a_size);
    }
    public bool IsSpecialNum(UnitData.SIZE a_size, int a_summonNum)
    {
        return m_player.IsSpecialNum(a_size, a_summonNum);
    }
    public bool IsCrunchNum(UnitData.SIZE a_size, int a_summonNum)
    {
        return m_player.IsCrunchNum(a_size, a_summonNum);
    }
    public bool IsCrisis(float a_hpRate, int a_unitNum)
    {
        return m_player.IsCrisis(a_hpRate, a_unitNum);
    }
    public int CharacterPriorityDistanceRate(float a_rate)
    {
        return m_character.CharacterPriorityDistanceRate(a_rate);
    }
    public int CharacterPriorityHpRate(float a_rate)
    {
        return m_character.CharacterPriorityHpRate(a_rate);
    }
    public int HeartMachinePriorityDistanceRate(float a_rate)
    {
        return m_character.HeartMachinePriorityDistanceRate(a_rate);
    }
    public int HeartMachinePriorityHpRate(float a_rate)
    {
        return m_character.HeartMachinePriorityHpRate(a_rate);
    }
    public int HeartMachinePriorityTimeRate(float a_rate)
    {
        return m_character.HeartMachinePriorityTimeRate(a_rate);
    }
    public bool IsDefenseModeFirstTermMeets(float hpRate, List<bool> a_leftList)
    {
        return m_character.IsDefenseModeFirstTermMeets(hpRate, a_leftList);
    }
    public bool IsDefenseModeSecondTermMeets(float hpRate)
    {
        return m_character.IsDefenseModeSecondTermMeets(hpRate);
    }

    /// <summary>
    /// Holds the player-level summon rules: per-size unit counts, two count comparisons, and the
    /// crisis test.
    /// </summary>
    private class PlayerData
    {
        private static string SpecialComparisonKey = "SpecialComparison";
        private static string CrunchComparisonKey = "CrunchComparison";
        private static string CrisisTermsKey = "CrisisTerms";

        private UnitNumData m_unitNum;
        private ComparisonOperation<int> m_specialComparison;
        private ComparisonOperation<int> m_crunchComparison;
        private CrisisTermsData m_crisisTerms;

        /// <summary>
        /// All three keys are checked before anything is built. UnitNumData receives this same
        /// dictionary, because its SummonNum, SpecialNum and CrunchNum keys sit beside the keys
        /// checked here.
        /// </summary>
        public PlayerData(Dictionary<string, object> a_dictionary)
        {
            if( !a_dictionary.ContainsKey(SpecialComparisonKey) )
            {
                Console.LogError("PlayerData キーがありません！ : " + SpecialComparisonKey);
                return;
            }
            if( !a_dictionary.ContainsKey(CrunchComparisonKey) )
            {
                Console.LogError("PlayerData キーがありません！ : " + CrunchComparisonKey);
                return;
            }
            if( !a_dictionary.ContainsKey(CrisisTermsKey) )
            {
                Console.LogError("PlayerData キーがありません！ : " + CrisisTermsKey);
                return;
            }
            m_unitNum = new UnitNumData(a_dictionary);
            string opString = a_dictionary[SpecialComparisonKey] as string;
            if( opString == null )
            {
                Console.LogError("敵特殊判定比較演算 判定文字列の取得に失敗！ : " + Path);
                return;
            }
            // A failed or unknown operator leaves the comparison null, and IsSpecialNum or
            // IsCrunchNum would then throw on Invoke.
            m_specialComparison = GetComparisonOperation<int>(opString);
            opString = a_dictionary[CrunchComparisonKey] as string;
            if( opString == null )
            {
                Console.LogError("敵逼迫判定比較演算 判定文字列の取得に失敗！ : " + Path);
                return;
            }
            m_crunchComparison = GetComparisonOperation<int>(opString);
            Dictionary<string, object> crisisDictionary = a_dictionary[CrisisTermsKey] as Dictionary<string, object>;
            if( crisisDictionary == null )
            {
                Console.LogError("敵危機判定データハッシュの取得に失敗！ : " + Path);
                return;
            }
            m_crisisTerms = new CrisisTermsData(crisisDictionary);
        }



        public int SummonNum(ThinkingEnemyCharacter.Type a_type, UnitData.SIZE a_size)
        {
            return m_unitNum.GetSummonNum(a_type, a_size);
        }
        public int SummonNumCrisis(UnitData.SIZE a_size)
        {
            return m_unitNum.GetSummonNumCrisis(a_size);
        }
        /// <summary>
        /// Compares the given summon count against the configured count for that size. For example,
        /// with SpecialComparison "&gt;=" and a SpecialNum S of 3, passing SMALL and 4 gives 4
        /// &gt;= 3, which is true.
        /// </summary>
        public bool IsSpecialNum(UnitData.SIZE a_size, int a_summonNum)
        {
            return m_specialComparison.Invoke(a_summonNum, m_unitNum.GetSpecialNum(a_size));
        }
        /// <summary>
        /// Works like IsSpecialNum but uses the CrunchNum table and the CrunchComparison operator.
        /// </summary>
        public bool IsCrunchNum(UnitData.SIZE a_size, int a_summonNum)
        {
            return m_crunchComparison.Invoke(a_summonNum, m_unitNum.GetCrunchNum(a_size));
        }
        public bool IsCrisis(float a_hpRate, int a_unitNum)
        {
            return m_crisisTerms.IsCrisis(a_hpRate, a_unitNum);
        }



        /// <summary>
        /// Stores five per-size integer tables: attack summons, defense summons, crisis summons,
        /// special counts and crunch counts. Each table is keyed by UnitData.SIZE.
        /// </summary>
        private class UnitNumData
        {
            private static string SummonNumKey = "SummonNum";
            private static string SpecialNumKey = "SpecialNum";
            private static string CrunchNumKey = "CrunchNum";
            private static string AttackTypeKey = "AttackType";
            private static string DefenseTypeKey = "DefenseType";
            private static string CrisisKey = "Crisis";
            private static string SmallKey = "S";
            private static string MiddleKey = "M";
            private static string LargeKey = "L";

            private Dictionary<UnitData.SIZE, int> m_summonNumAttack;
            private Dictionary<UnitData.SIZE, int> m_summonNumDefense;
            private Dictionary<UnitData.SIZE, int> m_summonNumCrisis;
            private Dictionary<UnitData.SIZE, int> m_specialNum;
            private Dictionary<UnitData.SIZE, int> m_crunchNum;

            /// <summary>
            /// The three key checks come first. The sections are then filled in order (summons,
            /// special, crunch), and a failure at any step leaves the later tables null.
            /// </summary>
            public UnitNumData(Dictionary<string, object> a_dictionary)
            {
                if( !a_dictionary.ContainsKey(SummonNumKey) )
                {
                    Console.LogError("UnitNumData キーがありません！ : " + SummonNumKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(SpecialNumKey) )
                {
                    Console.LogError("UnitNumData キーがありません！ : " + SpecialNumKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(CrunchNumKey) )
                {
                    Console.LogError("UnitNumData キーがありません！ : " + CrunchNumKey);
                    return;
                }
                Dictionary<string, object> summonDictionary = a_dictionary[SummonNumKey] as Dictionary<string, object>;
                if( summonDictionary == null )
                {
                    Console.LogError("敵召喚数データハッシュの取得に失敗 : " + Path);
                    return;
                }
                MakeSummonNum(summonDictionary);
                Dictionary<string, object> specialDictionary = a_dictionary[SpecialNumKey] as Dictionary<string, object>;
                if( specialDictionary == null )
                {
                    Console.LogError("敵特殊判定ユニット数データハッシュの取得に失敗 : " + Path);
                    return;
                }
                m_specialNum = MakeDictionary(specialDictionary);
                Dictionary<string, object> crunchDictionary = a_dictionary[CrunchNumKey] as Dictionary<string, object>;
                if( crunchDictionary == null )
                {
                    Console.LogError("敵逼迫判定ユニット数データハッシュの取得に失敗 : " + Path);
                    return;
                }
                m_crunchNum = MakeDictionary(crunchDictionary);
            }

            /// <summary>
            /// Reads the nested SummonNum object, which must hold AttackType, DefenseType and
            /// Crisis objects. Each of these becomes its own size table.
            /// </summary>
            private void MakeSummonNum(Dictionary<string, object> a_dictionary)
            {
                if( !a_dictionary.ContainsKey(AttackTypeKey) )
                {
                    Console.LogError("MakeSummonNum キーがありません！ : " + AttackTypeKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(DefenseTypeKey) )
                {
                    Console.LogError("MakeSummonNum キーがありません！ : " + DefenseTypeKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(CrisisKey) )
                {
                    Console.LogError("MakeSummonNum キーがありません！ : " + CrisisKey);
                    return;
                }
                Dictionary<string, object> attackDictionary = a_dictionary[AttackTypeKey] as Dictionary<string, object>;
                if( attackDictionary == null )
                {
                    Console.LogError("敵攻撃型召喚ユニット数データハッシュの取得に失敗 : " + Path);
                    return;
                }
                m_summonNumAttack = MakeDictionary(attackDictionary);
                Dictionary<string, object> defenseDictionary = a_dictionary[DefenseTypeKey] as Dictionary<string, object>;
                if( defenseDictionary == null )
                {
                    Console.LogError("敵防衛型召喚ユニット数データハッシュの取得に失敗 : " + Path);
                    return;
                }
                m_summonNumDefense = MakeDictionary(defenseDictionary);
                Dictionary<string, object> crisisDictionary = a_dictionary[CrisisKey] as Dictionary<string, object>;
                if( crisisDictionary == null )
                {
                    Console.LogError("敵危機召喚ユニット数データハッシュの取得に失敗 : " + Path);
                    return;
                }
                m_summonNumCrisis = MakeDictionary(crisisDictionary);
            }

            /// <summary>
            /// Turns an object with S, M and L integer entries into a size table. A missing key
            /// returns null. A non-integer value returns the table filled so far; for example, if M
            /// is a decimal, the table holds only SMALL, and looking up MIDDLE later throws
            /// KeyNotFoundException.
            /// </summary>
            private static Dictionary<UnitData.SIZE, int> MakeDictionary(Dictionary<string, object> a_dictionary)
            {
                if( !a_dictionary.ContainsKey(SmallKey) )
                {
                    Console.LogError("MakeDictionary キーがありません！ : " + SmallKey);
                    return null;
                }
                if( !a_dictionary.ContainsKey(MiddleKey) )
                {
                    Console.LogError("MakeDictionary キーがありません！ : " + MiddleKey);
                    return null;
                }
                if( !a_dictionary.ContainsKey(LargeKey) )
                {
                    Console.LogError("MakeDictionary キーがありません！ : " + LargeKey );
                    return null;
                }
                Dictionary<UnitData.SIZE, int> dictionary = new Dictionary<UnitData.SIZE, int>();
                long? sNum = a_dictionary[SmallKey] as long?;
                if( sNum == null )
                {
                    Console.LogError("敵Sユニット数データの取得に失敗 : " + Path);
                    return dictionary;
                }
                // The explicit long-to-int cast is unchecked by default, so values beyond the int
                // range wrap around instead of failing.
                dictionary.Add(UnitData.SIZE.SMALL, (int)sNum.Value);
                long? mNum = a_dictionary[MiddleKey] as long?;
                if( mNum == null )
                {
                    Console.LogError("敵Mユニット数データの取得に失敗 : " + Path);
                    return dictionary;
                }
                dictionary.Add(UnitData.SIZE.MIDDLE, (int)mNum.Value);
                long? lNum = a_dictionary[LargeKey] as long?;
                if( lNum == null )
                {
                    Console.LogError("敵Lユニット数データの取得に失敗 : " + Path);
                    return dictionary;
                }
                dictionary.Add(UnitData.SIZE.LAEGE, (int)lNum.Value);
                return dictionary;
            }

            /// <summary>
            /// Any type other than Attack reads the defense table. Dictionary lookups throw
            /// KeyNotFoundException for a size that was not loaded.
            /// </summary>
            public int GetSummonNum(ThinkingEnemyCharacter.Type a_type, UnitData.SIZE a_size)
            {
                return (a_type == ThinkingEnemyCharacter.Type.Attack) ? m_summonNumAttack[a_size] : m_summonNumDefense[a_size];
            }
            public int GetSummonNumCrisis(UnitData.SIZE a_size)
            {
                return m_summonNumCrisis[a_size];
            }
            public int GetCrunchNum(UnitData.SIZE a_size)
            {
                return m_crunchNum[a_size];
            }
            public int GetSpecialNum(UnitData.SIZE a_size)
            {
                return m_specialNum[a_size];
            }
        }
        /// <summary>
        /// Holds the crisis test: an HP-rate threshold and a unit-count threshold, each with its
        /// own operator.
        /// </summary>
        private class CrisisTermsData
        {
            private static string HpRateKey = "HpRate";
            private static string UnitNumKey = "UnitNum";
            private static string HpComparisonKey = "HpComparison";
            private static string UnitComparisonKey = "UnitComparison";

            private float m_hpRate;
            private int m_unitNum;
            private ComparisonOperation<float> m_hpComparison;
            private ComparisonOperation<int> m_unitComparison;

            public CrisisTermsData(Dictionary<string, object> a_dictionary)
            {
                if( !a_dictionary.ContainsKey(HpRateKey) )
                {
                    Console.LogError("CrisisTermsData キーがありません！ : " + HpRateKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(UnitNumKey) )
                {
                    Console.LogError("CrisisTermsData キーがありません！ : " + UnitNumKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(HpComparisonKey) )
                {
                    Console.LogError("CrisisTermsData キーがありません！ : " + HpComparisonKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(UnitComparisonKey) )
                {
                    Console.LogError("CrisisTermsData キーがありません！ : " + UnitComparisonKey);
                    return;
                }
                long? hpRate = a_dictionary[HpRateKey] as long?;
                if( hpRate == null )
                {
                    Console.LogError("敵危機判定HP率の取得に失敗！ : " + Path);
                    return;
                }
                // The file stores the HP threshold as a whole-number percentage, which is divided
                // by 100 so it can be compared with a 0–1 rate. For example, 30 becomes 0.3.
                m_hpRate = hpRate.Value / 100f;
                long? unitNum = a_dictionary[UnitNumKey] as long?;
                if( unitNum == null )
                {
                    Console.LogError("敵危機判定ユニット数の取得に失敗！ : " + Path);
                    return;
                }
                m_unitNum = (int)unitNum.Value;
                string opString = a_dictionary[HpComparisonKey] as string;
                if( opString == null )
                {
                    Console.LogError("敵危機判定HP比較演算子 判定文字列の取得に失敗！ : " + Path);
                    return;
                }
                m_hpComparison = GetComparisonOperation<float>(opString);
                opString = a_dictionary[UnitComparisonKey] as string;
                if( opString == null )
                {
                    Console.LogError("敵危機判定ユニット数比較演算子 判定文字列の取得に失敗！ : " + Path);
                    return;
                }
                m_unitComparison = GetComparisonOperation<int>(opString);
            }

            public bool IsCrisis(float a_hpRate, int a_unitNum)
            {
                // Both conditions must hold. For example, with HpRate 30 "<=" and UnitNum 2 "<",
                // passing 0.25 and 1 gives true. Because && short-circuits, the unit comparison is
                // not evaluated when the HP test fails.
                return m_hpComparison.Invoke(a_hpRate, m_hpRate) && m_unitComparison.Invoke(a_unitNum, m_unitNum);
            }
        }
    }
    /// <summary>
    /// Splits character tuning into an attack section (target priorities) and a defense section
    /// (defense-mode conditions). Each query goes to exactly one of these two sections.
    /// </summary>
    private class CharacterData
    {
        private static string AttackTypeKey = "AttackType";
        private static string DefenseTypeKey = "DefenseType";

        private AttackTypeData m_attack;
        private DefenseTypeData m_defense;

        public CharacterData(Dictionary<string, object> a_dictionary)
        {
            if( !a_dictionary.ContainsKey(AttackTypeKey) )
            {
                Console.LogError("CharacterData キーがありません！ : " + AttackTypeKey);
                return;
            }
            if( !a_dictionary.ContainsKey(DefenseTypeKey) )
            {
                Console.LogError("CharacterData キーがありません！ : " + DefenseTypeKey);
                return;
            }
            Dictionary<string, object> attackDictionary = a_dictionary[AttackTypeKey] as Dictionary<string, object>;
            if( attackDictionary == null )
            {
                Console.LogError("敵攻撃タイプハッシュの取得に失敗！ : " + Path);
                return;
            }
            m_attack = new AttackTypeData(attackDictionary);
            Dictionary<string, object> defenseDictionary = a_dictionary[DefenseTypeKey] as Dictionary<string, object>;
            if( defenseDictionary == null )
            {
                Console.LogError("敵防衛タイプハッシュの取得に失敗！ : " + Path);
                return;
            }
            m_defense = new DefenseTypeData(defenseDictionary);
        }



        public int CharacterPriorityDistanceRate(float a_rate)
        {
            return m_attack.CharacterPriorityDistanceRate(a_rate);
        }
        public int CharacterPriorityHpRate(float a_rate)
        {
            return m_attack.CharacterPriorityHpRate(a_rate);
        }
        public int HeartMachinePriorityDistanceRate(float a_rate)
        {
            return m_attack.HeartMachinePriorityDistanceRate(a_rate);
        }
        public int HeartMachinePriorityHpRate(float a_rate)
        {
            return m_attack.HeartMachinePriorityHpRate(a_rate);
        }
        public int HeartMachinePriorityTimeRate(float a_rate)
        {
            return m_attack.HeartMachinePriorityTimeRate(a_rate);
        }
        public bool IsDefenseModeFirstTermMeets(float hpRate, List<bool> a_leftList)
        {
            return m_defense.IsDefenseModeFirstTermMeets(hpRate, a_leftList);
        }
        public bool IsDefenseModeSecondTermMeets(float hpRate)
        {
            return m_defense.IsDefenseModeSecondTermMeets(hpRate);
        }

        /// <summary>
        /// Holds separate priority tables for targeting characters and targeting the heart machine.
        /// The heart-machine table adds a time-based list.
        /// </summary>
        private class AttackTypeData
        {
            private static string CharacterTargetKey = "CharacterTarget";
            private static string HeartMachineTargetKey = "HeartMachineTarget";

            private CharacterTargetData m_characterTarget;
            private HeartMachineTargetData m_heartMachineTarget;

            public AttackTypeData(Dictionary<string, object> a_dictionary)
            {
                if( !a_dictionary.ContainsKey(CharacterTargetKey) )
                {
                    Console.LogError("AttackTypeData キーがありません！ : " + CharacterTargetKey);
                    return;
                }
                if( !a_dictionary.ContainsKey(HeartMachineTargetKey) )
                {
                    Console.LogError("AttackTypeData キーがありません！ : " + HeartMachineTargetKey);
                    return;
                }
                Dictionary<string, object> characterDictionary = a_dictionary[CharacterTargetKey] as Dictionary<string, object>;
                if( characterDictionary == null )
                {
                    Console.LogError("敵キャラクター対象優先度ハッシュの取得に失敗！ : " + Path);
                    return;
                }
                m_characterTarget = new CharacterTargetData(characterDictionary);
                Dictionary<string, object> heartDictionary = a_dictionary[HeartMachineTargetKey] as Dictionary<string, object>;
                if( heartDictionary == null )
                {
                    Console.LogError("敵ハート施設対象優先度ハッシュの取得に失敗！ : " + Path);
                    return;
                }
                m_heartMachineTarget = new HeartMachineTargetData(heartDictionary);
            }

            public int CharacterPriorityDistanceRate(float a_rate)
            {
                return m_characterTarget.PriorityDistanceRate(a_rate);
            }
            public int CharacterPriorityHpRate(float a_rate)
            {
                return m_characterTarget.PriorityHpRate(a_rate);
            }
            public int HeartMachinePriorityDistanceRate(float a_rate)
            {
                return m_heartMachineTarget.PriorityDistanceRate(a_rate);
            }
            public int HeartMachinePriorityHpRate(float a_rate)
            {
                return m_heartMachineTarget.PriorityHpRate(a_rate);
            }
            public int HeartMachinePriorityTimeRate(float a_rate)
            {
                return m_heartMachineTarget.PriorityTimeRate(a_rate);
            }

            /// <summary>
            /// Converts a target's distance ratio and remaining-HP ratio into integer priorities.
            /// The distance value comes from linear interpolation and the HP value from a threshold
            /// list.
            /// </summary>
            private class CharacterTargetData
            {
                private static string DistanceKey = "Distance";
                private static string HpRateKey = "HpRate";

                private DistancePriorityData m_distance;
                private RatePriorityData m_hpRate;

                public CharacterTargetData(Dictionary<string, object> a_dictionary)
                {
                    if( !a_dictionary.ContainsKey(DistanceKey) )
                    {
                        Console.LogError("CharacterTargetData キーがありません！ : " + DistanceKey);
                        return;
                    }
                    if( !a_dictionary.ContainsKey(HpRateKey) )
                    {
                        Console.LogError("CharacterTargetData キーがありません！ : " + HpRateKey);
                        return;
                    }
                    Dictionary<string, object> distanceDictionary = a_dictionary[DistanceKey] as Dictionary<string, object>;
                    if( distanceDictionary == null )
                    {
                        Console.LogError("敵攻撃 距離優先度ハッシュの取得に失敗！ : " + Path);
                        return;
                    }
                    m_distance = new DistancePriorityData(distanceDictionary);
                    // HpRate must be a JSON array here, unlike the scalar HpRate entries
                    // elsewhere, because it is read as a list of threshold entries.
                    List<object> hpRateList = a_dictionary[HpRateKey] as List<object>;
                    if( hpRateList == null )
                    {
                        Console.LogError("敵攻撃 残りHP優先度リストの取得に失敗！ : " + Path);
                        return;
                    }
                    m_hpRate = new RatePriorityData(hpRateList);
                }

                public int PriorityDistanceRate(float a_rate)
                {
                    return m_distance.GetPriority(a_rate);
                }
                public int PriorityHpRate(float a_rate)
                {
                    return m_hpRate.GetPriority(a_rate);
                }

                /// <summary>
                /// Holds the priorities at the two distance extremes and interpolates between them.
                /// </summary>
                private class DistancePriorityData
                {
                    private static string CloseKey = "Close";
                    private static string FarKey = "Far";

                    private int m_closePriority;
                    private int m_farPriority;

                    public DistancePriorityData(Dictionary<string, object> a_dictionary)
                    {
                        if( !a_dictionary.ContainsKey(CloseKey) )
                        {
                            Console.LogError("DistancePriorityData キーがありません！ : " + CloseKey );
                            return;
                        }
                        if( !a_dictionary.ContainsKey(FarKey) )
                        {
                            Console.LogError("DistancePriorityData キーがありません！ : " + FarKey );
                            return;
                        }
                        long? close = a_dictionary[CloseKey] as long?;
                        if( close == null )
                        {
                            Console.LogError("敵優先度情報 近い場合の優先度の取得に失敗！ : " + Path);
                            return;
                        }
                        m_closePriority = (int)close.Value;
                        long? far = a_dictionary[FarKey] as long?;
                        if( far == null )
                        {
                            Console.LogError("敵優先度情報 遠い場合の優先度の取得に失敗！ : " + Path);
                            return;
                        }
                        m_farPriority = (int)far.Value;
                    }

                    public int GetPriority(float a_rate)
                    {
                        // The priority moves linearly from Far at rate 0 to Close at rate 1, and
                        // the product is floored. For example, with Close 10, Far 2 and rate 0.5:
                        // floor(0.5*8)+2 = 6. With Close 2, Far 10 and rate 0.3: floor(-2.4) = -3,
                        // plus 10, gives 7. Rates outside 0–1 are not clamped.
                        return (int)(Math.Floor(a_rate * (m_closePriority - m_farPriority))) + m_farPriority;
                    }
                }
                /// <summary>
                /// Protected so that HeartMachineTargetData, which derives from
                /// CharacterTargetData, can declare its own time-rate list with this type.
                /// </summary>
                protected class RatePriorityData
                {
                    private List<Unit> m_list;

                    public RatePriorityData(List<object> a_list)
                    {
                        m_list = new List<Unit>();
                        // Entries keep their JSON array order, which decides which entry wins in
                        // GetPriority. The first non-object item stops the loop and keeps only the
                        // entries before it.
                        foreach( object tag in a_list )
                        {
                            Dictionary<string, object> dictionary = tag as Dictionary<string, object>;
                            if( dictionary == null )
                            {
                                Console.LogError("敵優先度情報 リスト項目の取得に失敗！ : " + Path);
                                return;
                            }
                            m_list.Add(new Unit(dictionary));
                        }
                    }

                    /// <summary>
                    /// Returns the value of the first entry whose threshold test passes. For
                    /// example, with entries [{Rate 30, "&lt;=", Value 5}, {Rate 100, "&lt;=",
                    /// Value 1}], a rate of 0.2 gives 5 and 0.6 gives 1. An empty list, or no
                    /// match, gives 0.
                    /// </summary>
                    public int GetPriority(float a_rate)
                    {
                        foreach( Unit unit in m_list )
                        {
                            if( unit.IsMeets(a_rate) )
                            {
                                return unit.value;
                            }
                        }
                        return 0;
                    }

                    /// <summary>
                    /// A single list entry with a threshold percentage, an operator, and the
                    /// priority returned when the live rate passes the test.
                    /// </summary>
                    private class Unit
                    {
                        private static string RateKey = "Rate";
                        private static string ValueKey = "Value";
                        private static string ComparisonKey = "Comparison";

                        private float m_rate;
                        private ComparisonOperation<float> m_comparison;
                        private int m_value;
                        public int value
                        {
                            get
                            {
                                return m_value;
                            }
                            private set
                            {
                                m_value = value;
                            }
                        }

                        public Unit(Dictionary<string, object> a_dictionary)
                        {
                            if( !a_dictionary.ContainsKey(RateKey) )
                            {
                                Console.LogError("Unit キーがありません！ : " + RateKey );
                                return;
                            }
                            if( !a_dictionary.ContainsKey(ValueKey) )
                            {
                                Console.LogError("Unit キーがありません！ : " + ValueKey );
                                return;
                            }
                            if( !a_dictionary.ContainsKey(ComparisonKey) )
                            {
                                Console.LogError("Unit キーがありません！ : " + ComparisonKey );
                                return;
                            }
                            long? rate = a_dictionary[RateKey] as long?;
                            if( rate == null )
                            {
                                Console.LogError("敵優先度情報 割合の取得に失敗！ : " + Path);
                                return;
                            }
                            // The percentage is converted to the 0–1 scale used by the rate passed
                            // to IsMeets. For example, 50 becomes 0.5.
                            m_rate = rate.Value / 100f;
                            long? val = a_dictionary[ValueKey] as long?;
                            if( val == null )
                            {
                                Console.LogError("敵優先度情報 優先度の取得に失敗！ : " + Path);
                                return;
                            }
                            value = (int)val.Value;
                            string opString = a_dictionary[ComparisonKey] as string;
                            if( opString == null )
                            {
                                Console.LogError("敵優先度情報比較演算 判定文字列の取得に失敗！ : " + Path);
                                return;
                            }
                            m_comparison = GetComparisonOperation<float>(opString);
                        }

                        public bool IsMeets(float a_rate)
                        {
                            return m_comparison.Invoke(a_rate, m_rate);
                        }
                    }
                }
            }
            /// <summary>
            /// Extends the character-target priorities with a TimeRate list. All of these are read
            /// from the same heart-machine dictionary.
            /// </summary>
            private class HeartMachineTargetData : CharacterTargetData
            {
                private static string TimeRateKey = "TimeRate";

                private RatePriorityData m_timeRate;

                /// <summary>
                /// The base constructor parses Distance and HpRate first, so the heart-machine
                /// object must carry those keys as well as TimeRate. A base failure only logs, and
                /// TimeRate is still parsed.
                /// </summary>
                public HeartMachineTargetData(Dictionary<string, object> a_dictionary)
                    : base(a_dictionary)
                {
                    if( !a_dictionary.ContainsKey(TimeRateKey) )
                    {
                        Console.LogError("HeartMachineTargetData キーがありません！ : " + TimeRateKey );
                        return;
                    }
                    List<object> timeRateList = a_dictionary[TimeRateKey] as List<object>;
                    if( timeRateList == null )
                    {
                        Console.LogError("敵ハート攻撃 建設残り時間優先度リストの取得に失敗！ : " + Path);
                        return;
                    }
                    m_timeRate = new RatePriorityData(timeRateList);
                }

                public int PriorityTimeRate(float a_rate)
                {
                    return m_timeRate.GetPriority(a_rate);
                }
            }
        }
        /// <summary>
        /// Wraps the defense-mode conditions held under the DefenseTerms key.
        /// </summary>
        private class DefenseTypeData
        {
            private static string DefenseTermsKey = "DefenseTerms";

            private DefenseTermData m_defenseTerm;

            public DefenseTypeData(Dictionary<string, object> a_dictionary)
            {
                if( !a_dictionary.ContainsKey(DefenseTermsKey) )
                {
                    Console.LogError("DefenseTypeData キーがありません！ : " + DefenseTermsKey);
                    return;
                }
                Dictionary<string, object> termDictionary = a_dictionary[DefenseTermsKey] as Dictionary<string, object>;
                if( termDictionary == null )
                {
                    Console.LogError("敵防衛モード条件ハッシュの取得に失敗！ : " + Path);
                    return;
                }
                m_defenseTerm = new DefenseTermData(termDictionary);
            }

            public bool IsDefenseModeFirstTermMeets(float hpRate, List<bool> a_leftList)
            {
                return m_defenseTerm.IsFirstTermMeets(hpRate, a_leftList);
            }
            public bool IsDefenseModeSecondTermMeets(float hpRate)
            {
                return m_defenseTerm.IsSecondTermMeets(hpRate);
            }

            /// <summary>
            /// Holds two HP conditions. The first also requires a count of characters over a list
            /// of flags. The second key is read exactly as spelled, "SeconedTerm".
            /// </summary>
            private class DefenseTermData
            {
                private static string FirstTermKey = "FirstTerm";
                private static string SeconedTermKey = "SeconedTerm";

                private FirstTerm m_firstTerm;
                private BaseTerm m_secondTerm;

                public DefenseTermData(Dictionary<string, object> a_dictionary)
                {
                    if( !a_dictionary.ContainsKey(FirstTermKey) )
                    {
                        Console.LogError("DefenseTermData キーがありません！ : " + FirstTermKey);
                        return;
                    }
                    if( !a_dictionary.ContainsKey(SeconedTermKey) )
                    {
                        Console.LogError("DefenseTermData キーがありません！ : " + SeconedTermKey);
                        return;
                    }
                    Dictionary<string, object> firstDictionary = a_dictionary[FirstTermKey] as Dictionary<string, object>;
                    if( firstDictionary == null )
                    {
                        Console.LogError("敵防衛モード第一条件ハッシュの取得に失敗！ : " + Path);
                        return;
                    }
                    m_firstTerm = new FirstTerm(firstDictionary);
                    Dictionary<string, object> seconedDictionary = a_dictionary[SeconedTermKey] as Dictionary<string, object>;
                    if( seconedDictionary == null )
                    {
                        Console.LogError("敵防衛モード第二条件ハッシュの取得に失敗！ : " + Path);
                        return;
                    }
                    m_secondTerm = new BaseTerm(seconedDictionary);
                }

                /// <summary>
                /// The HP test runs first. Because &amp;&amp; short-circuits, the character count
                /// is checked only when the HP condition holds.
                /// </summary>
                public bool IsFirstTermMeets(float hpRate, List<bool> a_leftList)
                {
                    return m_firstTerm.IsHpMeets(hpRate) && m_firstTerm.IsCharacterMeets(a_leftList);
                }
                public bool IsSecondTermMeets(float hpRate)
                {
                    return m_secondTerm.IsHpMeets(hpRate);
                }

                /// <summary>
                /// Holds an HP-rate threshold stored as a percentage divided by 100, together with
                /// its operator. It serves as the whole second term and as the base of the first
                /// term.
                /// </summary>
                private class BaseTerm
                {
                    private static string HpRateKey = "HpRate";
                    private static string HpComparisonKey = "HpComparison";

                    private float m_hpRate;
                    private ComparisonOperation<float> m_comparison;

                    public BaseTerm(Dictionary<string, object> a_dictionary)
                    {
                        if( !a_dictionary.ContainsKey(HpRateKey) )
                        {
                            Console.LogError("BaseTerm キーがありません！ : " + HpRateKey);
                            return;
                        }
                        if( !a_dictionary.ContainsKey(HpComparisonKey) )
                        {
                            Console.LogError("BaseTerm キーがありません！ : " + HpComparisonKey);
                            return;
                        }
                        long? hpRate = a_dictionary[HpRateKey] as long?;
                        if( hpRate == null )
                        {
                            Console.LogError("敵防衛モード条件 残HP率の取得に失敗！ : " + Path);
                            return;
                        }
                        m_hpRate = hpRate.Value / 100f;
                        string opString = a_dictionary[HpComparisonKey] as string;
                        if( opString == null )
                        {
                            Console.LogError("敵防衛モード条件 残HP率比較演算子 判断文字列の取得に失敗！ : " + Path);
                            return;
                        }
                        m_comparison = GetComparisonOperation<float>(opString);
                    }

                    public bool IsHpMeets(float a_hpRate)
                    {
                        return m_comparison.Invoke(a_hpRate, m_hpRate);
                    }
                }
                /// <summary>
                /// Adds a character requirement string to the HP condition. The base constructor
                /// parses HpRate and HpComparison from the same object first.
                /// </summary>
                private class FirstTerm : BaseTerm
                {
                    private static string CharacterKey = "Character";

                    private string m_character;

                    public FirstTerm(Dictionary<string, object> a_dictionary)
                        : base(a_dictionary)
                    {
                        if( !a_dictionary.ContainsKey(CharacterKey) )
                        {
                            Console.LogError("FirstTerm キーがありません！ : " + CharacterKey);
                            return;
                        }
                        string characterString = a_dictionary[CharacterKey] as string;
                        if( characterString == null )
                        {
                            Console.LogError("敵防衛モード条件キャラクター条件文字列の取得に失敗！ : " + Path);
                            return;
                        }
                        m_character = characterString;
                    }

                    /// <summary>
                    /// Counts true flags in a_leftList against a required number that depends on
                    /// the configured string. "all" requires every entry, "half" requires Count/2
                    /// with integer division, and any other string requires 0, which is met at
                    /// once, even for an empty list.
                    /// </summary>
                    public bool IsCharacterMeets(List<bool> a_leftList)
                    {
                        int all = a_leftList.Count;
                        // For example, with 5 flags and "half", needCount = 5/2 = 2. The list
                        // true,false,true reaches 2 at the third item. With "all" and an empty
                        // list, needCount is 0 and the result is true.
                        int needCount = (m_character == "all") ? all :
                            (m_character == "half") ? (all / 2) : 0;
                        int counter = 0;
                        foreach( bool isLeft in a_leftList )
                        {
                            if( isLeft )
                            {
                                ++counter;
                            }
                            // Returns as soon as the count is reached, so flags after that point
                            // are never read.
                            if( counter >= needCount )
                            {
                                return true;
                            }
                        }
                        // Covers the empty list, where the loop never runs and the result depends
                        // only on whether needCount is 0.
                        return (counter >= needCount);
                    }
                }
            }
        }

    }

}
