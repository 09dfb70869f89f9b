/*
 * Serializable save record: a date and time in five ints, a guild level, and int and string
 * entries matched by list index.
 */
using System.Collections.Generic;

[System.Serializable]
public class SavingDataClass {
    public int date_day, date_month, date_year, date_hour, date_minute;
    public int guildLvl;
    //PlayerPrefs: parallel lists of keys and values
    public List<string> intKeys = new List<string>();
    public List<int> intValues = new List<int>();
    public List<string> stringKeys = new List<string>();
    public List<string> stringValues = new List<string>();
}
