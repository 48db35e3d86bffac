// アビリティタイプ: the same ability types as AbilityType (AbilityType.cs).
global using eAbilityType = AbilityType;
