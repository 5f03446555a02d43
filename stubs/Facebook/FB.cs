// Stand-in for the Facebook SDK, which is absent: sign-in is a service that is not rebuilt. It never signs
// in unless a test's own call sets allowSignIn.
using System;

public static class FB
{
	public static bool allowSignIn;
	public static bool IsLoggedIn { get; private set; }

	public static void Login(Action<bool> callback)
	{
		IsLoggedIn = allowSignIn;
		callback(IsLoggedIn);
	}

	public static void Logout() { IsLoggedIn = false; }
}
