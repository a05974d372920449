// Stand-in for the Android Native plugin's Google Play Games sign-in (GooglePlayConnection).
// connect() signs the local player in on a later frame; disconnect() signs out at once. state is
// not kept across a program restart (UnityEngine.Engine.Resetting sets it back to DISCONNECTED).
using System;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public enum GP_ConnectionResultCode { SUCCESS, SIGN_IN_REQUIRED, NETWORK_ERROR, INTERNAL_ERROR, CANCELED }

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
	public GooglePlayConnectionResult() { }
	public GooglePlayConnectionResult(GP_ConnectionResultCode code) { this.code = code; }
	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
	public static Action ActionPlayerConnected = delegate { };
	public static Action ActionPlayerDisconnected = delegate { };

	static GooglePlayConnection()
	{
		Engine.Resetting += () =>
		{
			state = GPConnectionState.STATE_DISCONNECTED;
			ActionConnectionResultReceived = delegate { };
			ActionPlayerConnected = delegate { };
			ActionPlayerDisconnected = delegate { };
		};
	}

	public static bool CheckState()
	{
		return state == GPConnectionState.STATE_CONNECTED;
	}

	public void connect()
	{
		if (state == GPConnectionState.STATE_CONNECTED || state == GPConnectionState.STATE_CONNECTING) return;
		state = GPConnectionState.STATE_CONNECTING;
		RunLater(() =>
		{
			if (state != GPConnectionState.STATE_CONNECTING) return; // disconnected meanwhile
			state = GPConnectionState.STATE_CONNECTED;
			ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult(GP_ConnectionResultCode.SUCCESS));
			ActionPlayerConnected?.Invoke();
		});
	}

	public void disconnect()
	{
		bool wasOn = state == GPConnectionState.STATE_CONNECTED || state == GPConnectionState.STATE_CONNECTING;
		state = GPConnectionState.STATE_DISCONNECTED;
		if (wasOn) RunLater(() => ActionPlayerDisconnected?.Invoke());
	}
}
