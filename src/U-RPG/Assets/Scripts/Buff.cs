/*
 * Asset describing a timed buff with icon, duration, value and on-use object; the copy constructor
 * duplicates a buff so a running copy can track its own remaining time.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Effect/Buff")]
public class Buff : ScriptableObject, IEffect {

	public BuffTypes buffType;
	[SerializeField]
	Sprite _icon;
	[SerializeField]
	float _time;
	[SerializeField]
	float _timeReal;
	[SerializeField]
	float _value;
	[SerializeField]
	GameObject _OnUseGo;

	public bool Passive = false;

	public Sprite icon { get { return _icon; } set { _icon = value; } }
	public float time { get { return _time; } set { _time= value; } }
	public float timeReal { get { return _timeReal; } set{ _timeReal = value; } }
	public float value { get { return _value; } set { _value = value; } }
	public GameObject OnUseGo { get { return _OnUseGo; } set { _OnUseGo=value; } }
	public Debuff _debuffEffect;

	public Buff() {
		timeReal = time;
	}

	/// <summary>
	/// timeReal restarts from the full duration instead of copying the source's remaining time.
	/// </summary>
	public Buff(Buff buff) {
		buffType = buff.buffType;
		icon = buff.icon;
		time = buff.time;
		timeReal = time;
		value = buff.value;
		OnUseGo = buff.OnUseGo;
		Passive = buff.Passive;
		_debuffEffect = buff._debuffEffect;
	}
}
