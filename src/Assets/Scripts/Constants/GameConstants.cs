/*
 * Game-wide enums for equipment slots, character classes and daily XP bonuses valued 100 through
 * 200.
 */
using UnityEngine;

public enum EquipmentSlots
{
	Ring1,
	Head,
	Amulet,
	Shield,
	Body,
	Weapon,
	Bow,
	Arrows,
	Staff,
	Book
}

public enum CharacterClasses
{
	WARRIOR,
	ARCHER,
	WIZARD,
	HUNTER,
	BERSERKER,
	NECROM
};

public enum DAILY_XP_BONUSES
{
DAY1 = 100,
DAY2 = 120,
DAY3 = 150,
DAY4 = 170,
DAY5 = 200
}
