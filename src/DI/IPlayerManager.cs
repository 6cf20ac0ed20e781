/*
 * Gives access to the Player and a way to warp it to a position and orientation.
 */
using UnityEngine;

public interface IPlayerManager {
	Player Player { get; }

	void WarpToPosition(Vector3 position, Vector3 orientation);
}
