// Stand-in for Steamworks.NET's Callback<T> and CallResult<T>.
namespace Steamworks
{
	// Steam broadcasts (the overlay) never happen here: the callback is kept and never called
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private readonly DispatchDelegate _func;

		private Callback(DispatchDelegate func)
		{
			_func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}
	}

	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private readonly APIDispatchDelegate _func;
		private SteamAPICall_t _call;

		private CallResult(APIDispatchDelegate func)
		{
			_func = func;
		}

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T>(func);
		}

		// waits for that call's result, instead of the one it waited for before
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			SteamAPI.waiting.Remove(_call.m_SteamAPICall);
			_call = hAPICall;
			APIDispatchDelegate target = func ?? _func;
			SteamAPI.waiting[hAPICall.m_SteamAPICall] = result => target((T)result, false);
		}
	}
}
