/// <summary>
/// Something that takes damage and knock-back from an IAttacker, which supplies its position.
/// </summary>
public interface IHittable
{
	void DealDamage(float damageToDeal, IAttacker attacker);

	void KnockBack(IAttacker attacker);
}
