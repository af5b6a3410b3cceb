// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): sign-in always succeeds, achievements and scores are kept in memory, saved games are files under persistentDataPath/CloudSaves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>
    /// The Play Games service. Every call is logged as one "[GooglePlay]" line; callbacks are answered
    /// on the next frame. Reports and saved games need a signed-in user and fail (false) otherwise.
    /// </summary>
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform s_Instance;
        static bool s_Activated;

        readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();
        readonly SavedGameClient m_SavedGame;
        readonly Dictionary<string, double> m_Achievements = new Dictionary<string, double>();
        readonly Dictionary<string, long> m_BestScores = new Dictionary<string, long>();

        static PlayGamesPlatform()
        {
            Stubs.Engine.ResetHooks += () =>
            {
                s_Instance = null;
                s_Activated = false;
            };
        }

        PlayGamesPlatform() { m_SavedGame = new SavedGameClient(this); }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new PlayGamesPlatform();
                return s_Instance;
            }
        }

        /// <summary>Makes Play Games the game's social platform (once) and answers the instance.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (!s_Activated) Debug.Log("[GooglePlay] Activate");
            s_Activated = true;
            return Instance;
        }

        public PlayGamesLocalUser localUser { get { return m_LocalUser; } }

        /// <summary>The saved-games (cloud save) client.</summary>
        public SavedGameClient SavedGame { get { return m_SavedGame; } }

        /// <summary>
        /// Sets an achievement's progress in percent (100 unlocks it, 0 reveals it); progress never goes
        /// back. The callback answers whether the report was accepted.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = m_LocalUser.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok)
            {
                double before;
                m_Achievements.TryGetValue(achievementID, out before);
                double now = Math.Max(before, Math.Min(100.0, Math.Max(0.0, progress)));
                m_Achievements[achievementID] = now;
                Debug.Log("[GooglePlay] ReportProgress " + achievementID + " " + progress + " -> " + now + (now >= 100.0 ? " (unlocked)" : string.Empty));
            }
            else
                Debug.Log("[GooglePlay] ReportProgress " + achievementID + " " + progress + " failed: " + Reason(achievementID));
            Answer(callback, ok);
        }

        /// <summary>Posts a score to a leaderboard; the callback answers whether it was accepted.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = m_LocalUser.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                long best;
                if (!m_BestScores.TryGetValue(board, out best) || score > best) m_BestScores[board] = best = score;
                Debug.Log("[GooglePlay] ReportScore " + score + " on " + board + " (best " + best + ")");
            }
            else
                Debug.Log("[GooglePlay] ReportScore " + score + " on " + board + " failed: " + Reason(board));
            Answer(callback, ok);
        }

        /// <summary>Shows the achievements screen: logs each reported achievement and its progress.</summary>
        public void ShowAchievementsUI()
        {
            if (!m_LocalUser.authenticated)
            {
                Debug.Log("[GooglePlay] ShowAchievementsUI failed: not signed in");
                return;
            }
            Debug.Log("[GooglePlay] ShowAchievementsUI " + m_Achievements.Count(a => a.Value >= 100.0) + " unlocked of " + m_Achievements.Count
                + (m_Achievements.Count == 0 ? string.Empty : ": " + string.Join(", ", m_Achievements.Select(a => a.Key + "=" + a.Value + "%"))));
        }

        /// <summary>Shows every leaderboard with the player's best score (kept for this run, so of the last seven days).</summary>
        public void ShowLeaderboardUIForWeek()
        {
            if (!m_LocalUser.authenticated)
            {
                Debug.Log("[GooglePlay] ShowLeaderboardUIForWeek failed: not signed in");
                return;
            }
            Debug.Log("[GooglePlay] ShowLeaderboardUIForWeek " + m_LocalUser.userName
                + (m_BestScores.Count == 0 ? ": no scores" : ": " + string.Join(", ", m_BestScores.Select(b => b.Key + "=" + b.Value))));
        }

        string Reason(string id)
        {
            return !m_LocalUser.authenticated ? "not signed in" : "no id";
        }

        internal static void Answer<T>(Action<T> callback, T value)
        {
            if (callback != null) Stubs.Engine.NextFrame(() => callback(value));
        }
    }

    /// <summary>The player on this device. Sign-in always succeeds, as UNITY_PLAYER_NAME (default "Player").</summary>
    public class PlayGamesLocalUser
    {
        bool m_Authenticated;
        string m_UserName = string.Empty;

        public bool authenticated { get { return m_Authenticated; } }

        /// <summary>The player's display name; empty until signed in.</summary>
        public string userName { get { return m_UserName; } }

        /// <summary>Signs in; the callback (next frame) answers whether the player is signed in.</summary>
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("[GooglePlay] Authenticate");
            Stubs.Engine.NextFrame(() =>
            {
                if (!m_Authenticated)
                {
                    string name = Environment.GetEnvironmentVariable("UNITY_PLAYER_NAME");
                    m_UserName = string.IsNullOrEmpty(name) ? "Player" : name;
                    m_Authenticated = true;
                    Debug.Log("[GooglePlay] Signed in as " + m_UserName);
                }
                callback?.Invoke(true);
            });
        }
    }

    /// <summary>Saved games of the signed-in player: one file per name under persistentDataPath/CloudSaves.</summary>
    public class SavedGameClient
    {
        readonly PlayGamesPlatform m_Platform;

        internal SavedGameClient(PlayGamesPlatform platform) { m_Platform = platform; }

        static string Folder { get { return Path.Combine(Application.persistentDataPath, "CloudSaves"); } }

        /// <summary>
        /// Writes the data as the save of that name (replacing it). The callback (next frame) gets true
        /// and an empty message, or false and the reason.
        /// </summary>
        public void OpenAndWrite(string name, byte[] data, Action<bool, string> callback)
        {
            byte[] copy = data == null ? new byte[0] : (byte[])data.Clone();
            Debug.Log("[GooglePlay] OpenAndWrite " + name + " (" + copy.Length + " bytes)");
            Stubs.Engine.NextFrame(() =>
            {
                bool ok = false;
                string message = Check(name);
                if (message == null)
                {
                    try
                    {
                        Directory.CreateDirectory(Folder);
                        File.WriteAllBytes(FilePath(name), copy);
                        ok = true;
                        message = string.Empty;
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                        message = e.Message;
                    }
                }
                Debug.Log("[GooglePlay] Saved game " + name + (ok ? " written" : " not written: " + message));
                callback?.Invoke(ok, message);
            });
        }

        /// <summary>
        /// Reads the save of that name. The callback (next frame) gets true and its bytes, or false and
        /// null when not signed in, no such save exists or it can't be read.
        /// </summary>
        public void OpenAndRead(string name, Action<bool, byte[]> callback)
        {
            Debug.Log("[GooglePlay] OpenAndRead " + name);
            Stubs.Engine.NextFrame(() =>
            {
                byte[] data = null;
                string problem = Check(name);
                if (problem == null)
                {
                    try
                    {
                        string path = FilePath(name);
                        if (File.Exists(path)) data = File.ReadAllBytes(path);
                        else problem = "no saved game";
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                        problem = e.Message;
                    }
                }
                Debug.Log("[GooglePlay] Saved game " + name + (data != null ? " read (" + data.Length + " bytes)" : " not read: " + problem));
                callback?.Invoke(data != null, data);
            });
        }

        string Check(string name)
        {
            if (m_Platform != PlayGamesPlatform.Instance || !m_Platform.localUser.authenticated) return "not signed in";
            if (string.IsNullOrEmpty(name)) return "no name";
            return null;
        }

        static string FilePath(string name)
        {
            char[] bad = Path.GetInvalidFileNameChars();
            string file = new string(name.Select(c => bad.Contains(c) ? '_' : c).ToArray());
            return Path.Combine(Folder, file);
        }
    }
}
