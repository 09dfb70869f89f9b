/*
 * Declares the settable members every effect exposes (icon, time, timeReal, value, OnUseGo) and
 * names the buff and debuff kinds.
 */
using UnityEngine;

public interface IEffect {
	Sprite icon { get; set; }
	float time { get; set; }
	float timeReal { get; set; }
	float value { get; set; }
	GameObject OnUseGo { get; set; }
}

//The names are also localization keys: itemUsableTypes_<name>
public enum BuffTypes {
	/// <summary>
	/// Values run from 0 in declaration order, HP_add 0 to Ressurection 29, so inserting a member
	/// renumbers all those after it.
	/// </summary>
	HP_add, MP_add, HealMe, Antidot, ThrowKnife, HP_reg, ST_reg, HP_mod, ST_mod, damageMod, XP_mod, Gold_mod, Gold_GetMe,
	FullDefence, Rage, BattleMad, RaptureOfBattle, DieExplosion, PoisonDamage, Lvl_mod, AddInvSlots, GetWeapon_Torch,
	ArmorDefence_Mod, DamageModMulti, DamageMirror, UndeadStunOnAttack, PushOnEnemyAttack, Control, MaxPets, Ressurection
}

public enum DebuffTypes {
	Poison, ItemBroken, Slowly, Stun, HunterSign, Pertification, NecroLife, NecroRessurection, MP_Seal, Bleeding
}
