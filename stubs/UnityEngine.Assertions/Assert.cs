// Stand-in for Unity's UnityEngine.Assertions (Assert, AssertionException).
// The game only names Assert in an alias; these are its plainest checks.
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
		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition)
			{
				throw new AssertionException(message ?? "Value was False");
			}
		}

		public static void IsFalse(bool condition, string message = null)
		{
			if (condition)
			{
				throw new AssertionException(message ?? "Value was True");
			}
		}

		public static void IsNull(object value, string message = null)
		{
			if (!IsNullObject(value))
			{
				throw new AssertionException(message ?? "Value was not Null");
			}
		}

		public static void IsNotNull(object value, string message = null)
		{
			if (IsNullObject(value))
			{
				throw new AssertionException(message ?? "Value was Null");
			}
		}

		public static void AreEqual<T>(T expected, T actual, string message = null)
		{
			if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(expected, actual))
			{
				throw new AssertionException(message ?? ("Values are not equal. Expected: " + expected + " Actual: " + actual));
			}
		}

		// A destroyed engine object counts as null, as it does everywhere in Unity.
		private static bool IsNullObject(object value)
		{
			UnityEngine.Object engineObject = value as UnityEngine.Object;
			return engineObject is null ? value == null : engineObject == null;
		}
	}
}
