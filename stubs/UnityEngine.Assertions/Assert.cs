// Stand-in for Unity's UnityEngine.Assertions (Assert, AssertionException).
// The game only names Assert in an alias, so Assert has no checks.
using System;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message) : base(message)
		{
		}
	}

	public static class Assert
	{
	}
}
