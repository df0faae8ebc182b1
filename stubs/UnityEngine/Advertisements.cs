// Stand-in for the engine's video ads: always ready; Show prints the placement and reports the
// result at once. The result is a setting of the stand-in (Finished unless a test sets another).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		// Stand-in only: the result every ad reports.
		public static ShowResult result = ShowResult.Finished;

		// Stand-in only: back to the default result for a fresh world.
		public static void Reset() { result = ShowResult.Finished; }

		public static bool IsReady() { return true; }

		public static void Show(string placementId, ShowOptions options)
		{
			Console.WriteLine("ad: " + placementId + " " + result);
			options?.resultCallback?.Invoke(result);
		}
	}
}
