// Stand-in for Steamworks.SteamAPI: Init answers true; RunCallbacks completes the pending CallResults.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
	public static class SteamAPI
	{
		private static ulong _lastCall;
		// results of finished API calls, and the CallResults waiting for them, by call handle
		private static readonly Dictionary<ulong, object> _results = new Dictionary<ulong, object>();
		internal static readonly Dictionary<ulong, Action<object>> waiting = new Dictionary<ulong, Action<object>>();

		public static bool Init()
		{
			return true;
		}

		public static void RunCallbacks()
		{
			foreach (ulong call in waiting.Keys.Where(_results.ContainsKey).ToList())
			{
				Action<object> complete = waiting[call];
				object result = _results[call];
				waiting.Remove(call);
				_results.Remove(call);
				complete(result);
			}
		}

		internal static SteamAPICall_t Finish(object result)
		{
			_lastCall++;
			_results[_lastCall] = result;
			return new SteamAPICall_t(_lastCall);
		}
	}
}
