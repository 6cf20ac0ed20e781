/*
 * One lazily created shared instance holds a global frozen flag and copies it onto every active
 * Enemy on each Freeze or Unfreeze call.
 */
using UnityEngine;

public class EnemyFreezeController
{
	private static EnemyFreezeController instance;

	private bool frozen;


	public static EnemyFreezeController Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new EnemyFreezeController();
			}

			return instance;
		}
	}

	public bool Frozen
	{
		get
		{
			return frozen;
		}

		private set
		{
			frozen = value;
		}
	}

	public void Freeze()
	{
		Frozen = true;

		// Only enemies that exist at this moment are updated.
		foreach(Enemy enemy in Object.FindObjectsOfType<Enemy>())
		{
			enemy.Frozen = true;
		}
	}

	public void Unfreeze()
	{
		Frozen = false;

		foreach(Enemy enemy in Object.FindObjectsOfType<Enemy>())
		{
			enemy.Frozen = false;
		}
	}
}
