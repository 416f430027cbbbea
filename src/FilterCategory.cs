/*
 * Bit flags where each composite member is the union of single-bit members, so it can be tested
 * with bitwise AND.
 */
using System;

[Flags]
public enum FilterCategory
{
	None = 0,
	Sword = 1,
	Lance = 2,
	Hammer = 4,
	Bow = 8,
	Gun = 16,
	Wand = 32,
	ManCostume = 64,
	WoManCostume = 128,
	ShortWeapon = 7,
	LongWeapon = 56,
	Weapon = 63,
	Costume = 192,
	All = 255,
	Ruby = 256,
	Gold = 512,
	RubyAndGold = 1024,
	/// <summary>
	/// 1792 is 256, 512 and 1024 together, and ShopAll 2047 adds All 255.
	/// </summary>
	AllPayment = 1792,
	ShopAll = 2047
}
