// Stand-in for the engine's social platform (sign-in, leaderboards, achievements): signs the local
// user in at once, keeps each board's best score and each achievement's progress in memory, and
// prints what it is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new LocalPlatform();

		// Stand-in only: a fresh platform (signed out, no scores) for a fresh world.
		public static void Reset() { Active = new LocalPlatform(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		ILeaderboard CreateLeaderboard();
		void ShowLeaderboardUI();
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ILeaderboard
	{
		string id { get; set; }
	}

	// Stand-in only: the in-memory platform behind Social.Active.
	public class LocalPlatform : ISocialPlatform, ILocalUser
	{
		class Board : ILeaderboard { public string id { get; set; } }

		readonly List<Board> created = new List<Board>();
		// Best score of each board and progress of each achievement, in the order first reported.
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		public ILocalUser localUser => this;
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Console.WriteLine("social: local user signed in");
			callback?.Invoke(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!authenticated) { callback?.Invoke(false); return; }
			if (!scores.TryGetValue(board, out long best) || score > best) scores[board] = score;
			Console.WriteLine("social: score " + score + " to " + board + " (best " + scores[board] + ")");
			callback?.Invoke(true);
		}

		public void ReportProgress(string achievementID, double percent, Action<bool> callback)
		{
			if (!authenticated) { callback?.Invoke(false); return; }
			if (!progress.TryGetValue(achievementID, out double old) || percent > old) progress[achievementID] = percent;
			Console.WriteLine("social: achievement " + achievementID + " " + percent.ToString(CultureInfo.InvariantCulture) + "%");
			callback?.Invoke(true);
		}

		public ILeaderboard CreateLeaderboard()
		{
			Board board = new Board();
			created.Add(board);
			return board;
		}

		public void ShowLeaderboardUI()
		{
			Console.WriteLine("social: leaderboards");
			List<string> ids = new List<string>(scores.Keys);
			foreach (Board board in created)
				if (board.id != null && !ids.Contains(board.id)) ids.Add(board.id);
			if (ids.Count == 0) Console.WriteLine("  (no boards)");
			foreach (string id in ids)
				Console.WriteLine("  " + id + ": " + (scores.TryGetValue(id, out long best) ? best.ToString() : "no score"));
		}
	}
}
