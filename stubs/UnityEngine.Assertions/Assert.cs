// Stand-in for Unity's UnityEngine.Assertions (Assert).
// The game only names Assert in an alias, so Assert has no checks.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
