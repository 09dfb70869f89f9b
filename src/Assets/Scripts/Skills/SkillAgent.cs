using Models;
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
