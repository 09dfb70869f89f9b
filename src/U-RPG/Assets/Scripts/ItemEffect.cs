/*
 * Consumable item effect with an integer amount and a kind; UseEffect applies it to the first
 * GameManager or Character that the scene lookup finds.
 */
using UnityEngine;

public class ItemEffect : IItemEffect {
    [SerializeField]
    int _value;
    [SerializeField]
    EffectTypes _type;

    public enum EffectTypes {
        ADD_GOLD,
        ADD_HP,
        ADD_ST
    }

    /// <summary>
    /// Defaults to adding 0 gold.
    /// </summary>
    public ItemEffect() {
        Value = 0;
        Type = EffectTypes.ADD_GOLD;
    }

    public ItemEffect(int value, EffectTypes type) {
        Value = value;
        Type = type;
    }

    public int Value { get { return _value; } set { _value=value; } }
    public EffectTypes Type { get { return _type; } set { _type=value; } }

    public void UseEffect() {
        switch(Type) {
            case (EffectTypes.ADD_GOLD):
            Object.FindObjectOfType<GameManager>().AddMoney(Value);
            break;
            case (EffectTypes.ADD_HP):
            // Value adds directly to HP_cur or ST_cur, so a negative Value subtracts.
            Object.FindObjectOfType<Character>().HP_cur += Value;
            break;
            case (EffectTypes.ADD_ST):
            Object.FindObjectOfType<Character>().ST_cur += Value;
            break;
        }
    }
}
