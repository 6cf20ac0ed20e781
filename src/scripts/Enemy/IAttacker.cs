/*
 * Gives the position of whatever deals a hit, so that IHittable targets can read it.
 */
using UnityEngine;

public interface IAttacker
{
	Vector3 GetPosition();
}
