/// <summary>
/// パッシブの効果の種類 (effect_type): Fix is the fixed status up of PassiveTypes.AbilityTypes.Status
/// </summary>
public enum EffectType {
	Fix = (int)PassiveTypes.AbilityTypes.Status,
}
