using System;
using UnityEngine;
using System.IO;
using Storage;

//Notes :
//en cas de changement : 
// x il faut modifier world.xml
// x et ajouter le fichier level dans Resources

namespace Stockage
{
    /// <summary>
    /// Data of application - serialize and deserialize in link text "world.xml"
    /// </summary>
    [System.Serializable]
    public class WorldDefinition
    {
        /// <summary>
        /// The layout must stay in step with world.xml and the level files in Resources.
        /// </summary>
        public UniversDefinition[] universes;
        public WorldDefinition() { }
    }

    /// <summary>
    /// Definition of universes
    /// </summary>
    [System.Serializable]
    public class UniversDefinition
    {
        public string name;
        public string productCode;
        public AccessType access;
        public bool is_competition_universe;
        public LevelDefinition[] levels;

        public UniversDefinition() { }
    }

    /// <summary>
    /// Definition of levels (type : maze, race or ghost)
    /// </summary>
    [System.Serializable]
    public class LevelDefinition
    {
        public string name;
        public LevelType type;
        public AccessType access;
        public string productCode;

        public LevelDefinition() { }
    }


    /// <summary>
    /// Player data - must be serialize in binary NOT use xml
    /// </summary>
    [System.Serializable]
    public class Account
    {
        public int m_user_id;

        public uint m_coins;
        public bool m_mute;
        public int m_selected_perso;
        public PersoState[] m_perso_settings;
        public int[] m_perso_unlocking_order;
        /// <summary>
        /// Holds plain markers ("code") and counters ("name=value") in one array; counter lookups
        /// match on the "name=" prefix.
        /// </summary>
        public string[] m_attribs;
        // Levels progress
        public Universe[] m_univers;
        public AchievementState[] m_achievement;

        public uint stat_coins_caught_in_game;
        public uint stat_defeated_ghosts;
	

        /// <summary>
        /// Define if Player acquire a marker
        /// </summary>
        public bool test_marker(string code)
        {
            // Throws if m_attribs is null; Create always sets it to an empty array.
            foreach (var attrib in m_attribs)
            {
                if (attrib == code)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Add a marker in Account
        /// </summary>
        public void set_marker(string code)
        {
            // Does not check for duplicates, so calling it twice stores the marker twice.
            var vettemp = new System.Collections.Generic.List<string>(m_attribs);
            vettemp.Add(code);
            m_attribs = vettemp.ToArray();
        }
		
        /// <summary>
        /// Get Value of m_attribs
        /// </summary>
		public int get_counter (string marker)
		{
            // Only the first entry with this prefix is read; a malformed value makes int.Parse
            // throw. A missing counter reads as 0.
            var m = marker + "=";
            foreach (var v in m_attribs)
			{
                if (v.StartsWith(m))
				{
                    return int.Parse (v.Substring(m.Length));
				}
			}
			return 0;
		}

        /// <summary>
        /// Change value of m_attribs
        /// </summary>
        public void set_counter (string marker, int num)
		{
            var m = marker + "=";
            // Negative values are stored as 0. Example: set_counter("revival", -2) stores
            // "revival=0".
            num = Mathf.Clamp(num, 0, Int32.MaxValue );
            for (var i=0; i<m_attribs.Length; ++i)
			{
				var v = m_attribs[i];
                if (v.StartsWith(m))
				{
                   m_attribs[i] = m + num;
				   return;
				}
			}

            // new marker
            set_marker(m + num);
		}

        /// <summary>
        /// Unlock a perso
        /// </summary>
        public void unlock_perso(int idperso)
        {
            // Keeps the order unique; an id already present is ignored.
            foreach (var p in m_perso_unlocking_order)
            {
                if (p == idperso)
                    return;
            }
            var v = new System.Collections.Generic.List<int>(m_perso_unlocking_order);
            v.Add(idperso);
            m_perso_unlocking_order = v.ToArray();
            return;
        }
    }

    /// <summary>
    /// Personnage parameters
    /// </summary>
    [System.Serializable]
    public class PersoState
    {
        public int m_current_skin;
        public bool[] m_unlocked;
    }

    /// <summary>
    /// Universe status
    /// </summary>
    [System.Serializable]
    public class Universe
    {
        public bool m_unlocked;
        public Level[] m_levels;
    }

    [System.Serializable]
    public class Level
    {
        public bool m_unlocked;
        public byte m_stars;
        public uint m_score;
    }

    /// <summary>
    /// Different methodes for acquire player data
    /// </summary>
    public static class AccountManager
    {
        /// <summary>
        /// Create Account with default data
        /// </summary>
        public static Account Create()
        {
            // New account: character 0 with skin 0, the first level of every universe unlocked,
            // universe 0 only, and one of each bonus plus 3 revivals.
            var account = new Account();
            account.m_user_id = 1;
            // orbes
            account.m_coins = 0;
            account.m_mute = false;
            account.m_selected_perso = 0;
            // persos
            account.m_perso_settings = new PersoState[20];
            account.m_attribs = new string[0];
            account.m_univers = new Universe[6];
            for (int i = 0; i < 20; ++i)
            {
                var p = new PersoState();
                account.m_perso_settings[i] = p;
                p.m_current_skin = 0;
                p.m_unlocked = new bool[3];
                p.m_unlocked[0] = false;
                p.m_unlocked[1] = false;
                p.m_unlocked[2] = false;
            }
            account.m_perso_settings[0].m_unlocked[0] = true;

            account.m_perso_unlocking_order = new int[1];
            account.m_perso_unlocking_order[0] = 0;

            for (int i = 0; i < 6; ++i)
            {
                var u = new Universe();
                account.m_univers[i] = u;
                u.m_unlocked = (i == 0);
                u.m_levels = new Level[20];
                for (int j = 0; j < 20; ++j)
                {
                    var l = new Level();
                    u.m_levels[j] = l;
                    l.m_unlocked = false;
                    l.m_score = 0;
                }
                u.m_levels[0].m_unlocked = true;
            }
            account.m_univers[0].m_levels[0].m_unlocked = true;
            account.m_achievement = new AchievementState[20];
            for (int i = 0; i < account.m_achievement.Length; ++i)
            {
                account.m_achievement[i] = AchievementState.todo;
            }
            account.stat_defeated_ghosts = 0;
            account.stat_coins_caught_in_game = 0;
            account.set_counter("revival", 3);
            account.set_counter("invincible", 1);
            account.set_counter("coin_booster", 1);
            account.set_counter("bonus_time", 1);
            return account;
        }

        /// <summary>
        /// Load binary data from "id_user.db"
        /// </summary>
        public static Account Load (int userid)
        {
            // The file path is also passed as the key to Crypto, so a file renamed or moved to
            // another id cannot be decrypted.
            var n = UnityEngine.Application.persistentDataPath + '/' + userid.ToString() + ".db";
            try
            {
                var data = Crypto.Decrypt(File.ReadAllBytes(n), n);
                return (Account)BinaryStorage.FromBytes(data);
            }
            catch
            {
                Debug.Log("nouveau compte");
                // an unreadable save is kept aside before the new account is saved over it
                if (File.Exists(n))
                    File.Copy(n, n + ".bak", true);
                var a = Create();
                a.m_user_id = userid;
                Save(a);
                return a;
            }
        }

        /// <summary>
        /// Serialize player data in persistentDataPath in file "playerID.db" 
        /// </summary>
        public static bool Save (Account account)
        {
            try
            {
                // Must build the same path as Load, since the path is also the encryption key.
                var n = UnityEngine.Application.persistentDataPath + '/' + account.m_user_id + ".db";
                File.WriteAllBytes(n, Crypto.Encrypt(BinaryStorage.ToBytes(account), n));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
