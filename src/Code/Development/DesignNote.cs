using UnityEngine;

/// <summary>
/// Allows a design note to be made in the inspector.
/// </summary>
public class DesignNote : MonoBehaviour
{
	public Color color = Color.gray;
}
