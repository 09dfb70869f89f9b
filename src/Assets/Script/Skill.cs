/*
 * Loads and saves one skill level in PlayerPrefs under "skill_" + nameID, and builds localized UI
 * text from it: a name with a level suffix, a description and a multi-line upgrade summary.
 * Upgrage walks every UpgradeClass entry. For each one it shows the next level's value, taken from
 * per-language custom string arrays or computed as valueDefault + valuePerLvl × level, and the
 * current value when it differs. Level 25 is the cap: ReloadSkill clamps to 0..25, and at 25 only
 * the current value is written. The text reflects whatever lvl holds, so ReloadSkill has to run
 * first for saved progress to appear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Apprentice own several skills, which can be upgraded by Parks
/// </summary>
public class Skill : MonoBehaviour
{
    /// <summary>
    /// Used as a key for localization ("skill_", "skill_dsc_") and for the PlayerPrefs save, so
    /// renaming it loses both the text and the saved level.
    /// </summary>
    public string nameID;
    /// <summary>
    /// The code clamps this to 0..25 in ReloadSkill and treats 25 as the last level in Upgrage.
    /// </summary>
    public int lvl = 0; //from 0 to 5 in SkillUI space

    public Sprite icon;

    /// <summary>
    /// Only matters when no saved value exists: ReloadSkill then starts at level 1 instead of 0.
    /// </summary>
    public bool _default = false; //Вложить 1 park весь Init игрока
    /// <summary>
    /// Each entry adds its own line to Upgrage, in list order.
    /// </summary>
    public List<UpgradeClass> upgrades;

    public string Name
    {
        // The suffix appears only for lvl > 0; for example, lvl 3 gives "<name> (<short lvl text>
        // 3)".
        get { return SmartLocalization.LanguageManager.Instance.GetTextValue("skill_" + nameID) + (lvl > 0 ? " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + " " + lvl + ")": string.Empty); }
    }
    public string Description
    {
        get { return SmartLocalization.LanguageManager.Instance.GetTextValue("skill_dsc_" + nameID); }
    }

    /// <summary>
    /// At lvl 0 every branch below is skipped, so the result is the empty string. The "next level"
    /// header is written only for levels 1..24.
    /// </summary>
    public string Upgrage //Upgrade of current level
    {
        get
        {
            string res = string.Empty;
            if (lvl > 0 && lvl < 25)
                res += SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_lvlNext") + ":";
            foreach (UpgradeClass u in upgrades)
            {
                // The custom strings are used when Custom_RU has an entry at the index to be
                // shown: lvl + 1 below the cap, lvl at 25. For example, lvl 3 needs at least 5
                // entries.
                if (u.Custom_RU != null && u.Custom_RU.Length > (lvl < 25 ? lvl + 1 : lvl) && lvl > 0)
                {
                    res += "\n";
                    //First strings
                    if (PlayerPrefs.GetInt("lang") == 0)
                    {
                        if (lvl == 25)
                        {
                            res += u.Custom_EN[lvl];
                        }
                        else
                        {
                            res += u.Custom_EN[lvl + 1];
                        }

                        // The bracketed current value is added only when the current and next
                        // strings differ.
                        if (lvl < 25 && u.Custom_EN[lvl] != u.Custom_EN[lvl + 1])
                        {
                            res += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_EN[lvl] + ")";
                        }
                    }
                    else
                    {
                        if (lvl == 25)
                        {
                            res += u.Custom_RU[lvl];
                        }
                        else
                        {
                            res += u.Custom_RU[lvl + 1];
                        }

                        if (lvl < 25 && u.Custom_RU[lvl] != u.Custom_RU[lvl + 1])
                        {
                            res += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_RU[lvl] + ")";
                        }
                    }

                    // Skips the computed-value blocks, so an entry with custom strings never also
                    // prints numeric text.
                    continue;
                }
                else if (lvl > 0 && lvl < 25)
                {
                    res += "\n";
                    // Shows the next-level value with an explicit "+" when it is not negative. For
                    // example, default 5, per level 2, lvl 3 gives 5 + 2 × 4 = 13, shown as
                    // "+13%".
                    if (u.percents)
                    {
                        res += u.valueDefault + u.valuePerLvl * (lvl + 1) < 0 ? string.Empty : "+";
                        res += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                        res += "%";
                    }
                    else if (u.step != 1)
                    {
                        res += u.valueDefault + u.valuePerLvl * (lvl + u.step) < 0 ? string.Empty : "+";
                        // (lvl + 1) / u.step is integer division, so the value rises once per step
                        // levels. For example, step 3 and lvl 4 give 5 / 3 = 1, so default +
                        // perLvl.
                        res += (u.valueDefault + u.valuePerLvl * ((lvl + 1) / u.step)).ToString();
                    }
                    else
                    {
                        // notInt keeps the fractional value; otherwise the value is floored.
                        if (u.notInt)
                        {
                            if (u.onlyOdd)
                            {
                                // An even floored value is lowered by one. In this float branch
                                // the unfloored value drops, so 4.5 prints as 3.5.
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 == 0)
                                {
                                    res += u.valueDefault + u.valuePerLvl * (lvl + 1) - 1;
                                }
                                else
                                {
                                    res += u.valueDefault + u.valuePerLvl * (lvl + 1);
                                }
                            }
                            else
                            {
                                res += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            }
                        }
                        else
                        {
                            if (u.onlyOdd)
                            {
                                // Integer branch: 6.7 floors to 6, which is even, so 5 is printed.
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 == 0)
                                {
                                    res += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) - 1;
                                }
                                else
                                {
                                    res += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1));
                                }
                            }
                            else
                            {
                                res += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            }
                        }
                    }
                    res += " ";
                    // The localized label "skillUI_" + id follows the number.
                    res += SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                }

                // Appends the current value: inside "(now X)" below the cap, or at 25 on a new
                // line with its own label, since there is no next value to compare.
                if (lvl > 0)
                {
                    if (u.percents)
                    {
                        // Below the cap, the current percent is shown only if the next level
                        // changes it.
                        if (u.valueDefault + u.valuePerLvl * (lvl + 1) != u.valueDefault + u.valuePerLvl * lvl || lvl == 25)
                        {
                            if (lvl < 25)
                                res += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                            else
                            {
                                res += "\n" + (u.valueDefault + u.valuePerLvl * lvl < 0 ? string.Empty : "+");
                            }
                            res += (u.valueDefault + u.valuePerLvl * lvl).ToString() + "%";
                            if (lvl < 25)
                            {
                                res += ")";
                            }
                            else
                            {
                                res += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                            }
                        }
                    }
                    else if (u.step != 1)
                    {
                        // Compares integer-division tiers. With step 3 and lvl 2, the next tier is
                        // 3 / 3 = 1 and the current tier is 2 / 3 = 0, so the current value is
                        // shown.
                        if (u.valueDefault + u.valuePerLvl * ((lvl + 1) / u.step) != u.valueDefault + u.valuePerLvl * (lvl / u.step) || lvl == 25)
                        {
                            if (lvl < 25)
                                res += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                            else
                            {
                                res += "\n" + (u.valueDefault + u.valuePerLvl < 0 ? string.Empty : "+");
                            }
                            res += (u.valueDefault + u.valuePerLvl * (lvl / u.step)).ToString();
                            if (lvl < 25)
                            {
                                res += ")";
                            }
                            else
                            {
                                res += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                            }
                        }
                    }
                    else
                    {
                        if (u.onlyOdd)
                        {
                            // The current value is written only when the next floored value is odd
                            // and differs from the current one (or at the cap). The number printed
                            // is the current value minus one, floored.
                            if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 != 0)
                            {
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25)
                                {
                                    if (lvl < 25)
                                        res += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                    else
                                        res += "\n";

                                    res += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl) - 1).ToString();
                                    if (lvl < 25)
                                    {
                                        res += ")";
                                    }
                                    else
                                    {
                                        res += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                    }
                                }
                            }
                        }
                        else if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * lvl) || lvl == 25)
                        {
                            if (lvl < 25)
                                res += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                            else
                                res += "\n";

                            res += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * lvl).ToString();
                            if (lvl < 25)
                            {
                                res += ")";
                            }
                            else
                            {
                                res += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                            }
                        }
                    }
                }
            }
            return res;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public void ReloadSkill()
    {
        // Reads the same key SaveSkill writes. The fallback is used only when the key is missing.
        lvl = PlayerPrefs.GetInt("skill_" + nameID, _default ? 1 : 0); //First lvl - is free
        // Keeps any stored value inside 0..25, so the Upgrage indexing and cap checks see a
        // bounded level.
        lvl = Mathf.Clamp(lvl, 0, 25);
    }

    public void SaveSkill()
    {
        // Stores lvl unchanged; the next ReloadSkill clamps it.
        PlayerPrefs.SetInt("skill_" + nameID, lvl);
    }
}

/// <summary>
/// One upgrade line of a skill. Its value at level n is valueDefault + valuePerLvl × n, or × (n /
/// step) when step is not 1.
/// </summary>
[System.Serializable]
public class UpgradeClass
{
    public float valueDefault; //at lvl 0
    public float valuePerLvl;
    public bool percents;
    /// <summary>
    /// 1 means the value changes every level. Larger values divide the level with integer division.
    /// </summary>
    public int step = 1;
    public string id; //Name of var in string library: "skillUI_" + id
    public bool onlyOdd;
    public bool notInt;

    /// <summary>
    /// Indexed by level. Upgrage uses these arrays only when they reach the index it wants to show.
    /// </summary>
    public string[] Custom_RU; //For clarify - custom swap and first upgrage every lvl
    public string[] Custom_EN;
}
