/// <summary>
/// Skill choices for each of the six character classes, split into speed, strength and special
/// enums of three skill values apiece; members take implicit values 0, 1 and 2 in declaration
/// order, so reordering them changes which skill any stored or serialized integer maps to.
/// </summary>
public enum ArcherSkillsSpeed{
	speedArchMain, speedArchNoStunAttack, MultiArchAttack
}
public enum ArcherSkillsStrength{
	strengthArchMain, stealthArchAttack, througArchAttack
}
public enum ArcherSkillsSpecial{
	stealth, roll, explosion
}
public enum BerserkerSkillsSpeed{
	bersAtckStun, bersAtckDefence, bersAtckBloodMP
}
public enum BerserkerSkillsStrength{
	bersStrRotate, bersStrRandom, bersStrRangeOnce
}
public enum BerserkerSkillsSpecial{
	bersSpecAngry, bersSpecMad, bersSpecBloodHP
}
public enum WarriorSkillsSpeed{
	spd1_Humans, spd2_Undead, spd3_Blood
}
public enum WarriorSkillsStrength{
	spec1_conversion, spec2_shieldBlast, spec3_shieldThrow
}
public enum WarriorSkillsSpecial{
	/// <summary>
	/// spec1_detoxicate is an alias with value 0, equal to spec1_block, so a switch cannot have
	/// case labels for both.
	/// </summary>
	spec1_block, spec2_getPain, spec3_hollowBlock, spec1_detoxicate = spec1_block
}
public enum WizardSkillsSpeed{
	speedWizFireball, speedWizLightball, speedWizLightblade
}
public enum WizardSkillsStrength{
	strengthWizControl, strengthWizDeadExplosion, wizShield
}
public enum WizardSkillsSpecial{
	heal, inferno, darkFlame
}
public enum HunterSkillsSpeed{
	huntAtckSpd, huntAtckBlood, huntAtckRange
}
public enum HunterSkillsStrength{
	huntArchDamage, huntArchMulti, huntArchStun
}
public enum HunterSkillsSpecial{
	huntSpecRoll, huntSpecThrow, huntSpecSign
}
public enum NecromSkillSpeed{
	necrSpdSphere, necrSpdHealth, necrSpdSoul
}
public enum NecromSkillStrength{
	necrStrSpawner, necrStrBlood, necrStrRessurection
}
public enum NecromSkillSpecial{
	necrSkeleton, necrSkeletonArcher, necrSkeletonZombie
}
