// Keeps the bee's guilt: it grows with each key taken, each enemy killed, the Effigy's awakening and each blow to the queen.
[RSG.LazySingleton(typeof(GuiltController))]
public class GuiltController
{
	const float keyPickupGuilt = 5f;
	const float enemyDeathGuilt = 1f;
	const float effigyStartGuilt = 10f;

	public float Guilt { get; private set; }

	public void RegisterKeyPickup()
	{
		IncreaseGuiltValue(keyPickupGuilt);
	}

	public void RegisterEnemyDeath()
	{
		IncreaseGuiltValue(enemyDeathGuilt);
	}

	public void RegisterEffigyStart()
	{
		IncreaseGuiltValue(effigyStartGuilt);
	}

	public void IncreaseGuiltValue(float amount)
	{
		Guilt += amount;
	}
}
