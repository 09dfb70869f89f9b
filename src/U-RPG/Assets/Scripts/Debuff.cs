/*
 * Asset describing a timed debuff. It has the same shape as Buff without Passive or a linked
 * debuff, and its copy constructor likewise restarts timeReal at the full time.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Effect/Debuff")]
public class Debuff : ScriptableObject, IEffect {

	public DebuffTypes debuffType;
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

	public Sprite icon { get { return _icon; } set { _icon = value; } }
	public float time { get { return _time; } set { _time= value; } }
	public float timeReal { get { return _timeReal; } set{ _timeReal = value; } }
	public float value { get { return _value; } set { _value = value; } }
	public GameObject OnUseGo { get { return _OnUseGo; } set { _OnUseGo=value; } }

	public Debuff() {
		timeReal = time;
	}

	public Debuff(Debuff debuff) {
		debuffType = debuff.debuffType;
		icon = debuff.icon;
		time = debuff.time;
		timeReal = time;
		// Type, icon, value and on-use object refer to the source's; only the timer starts fresh.
		value = debuff.value;
		OnUseGo = debuff.OnUseGo;
	}
}
