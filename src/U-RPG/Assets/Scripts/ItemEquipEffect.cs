/*
 * Equipment item effect holding one serialized integer Value.
 */
using UnityEngine;

public class ItemEquipEffect : IItemEffect {
    [SerializeField]
    int _value;

    public int Value { get { return _value; } set { _value=value; } }

    public void UseEffect() {
  
    }
}
