/// <summary>
/// A condition that starts a combat wave.
/// </summary>
public interface ICombatWaveTrigger
{
	bool Check(CombatWave currentWave);
}
