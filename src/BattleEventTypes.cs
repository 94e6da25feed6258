/// <summary>
/// Battle effect kinds in up and down pairs, plus None and OffsetDamage.
/// </summary>
public enum BattleEventTypes
{
	None,
	DamageUp,
	DefenceUp,
	AttackTimesUp,
	HealthUp,
	DamageDown,
	DefenceDown,
	AttackTimesDown,
	HealthDown,
	OffsetDamage
}
