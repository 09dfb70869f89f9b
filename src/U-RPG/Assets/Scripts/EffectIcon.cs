/*
 * Shows an effect's icon and countdown: Init records the full time, then each physics step shows
 * timeReal to one decimal until it reaches zero, and after that the text stays blank.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectIcon : MonoBehaviour {

	public IEffect effect;
	public Image icon;
	float timeCD;
	public Text CD;

	public void Init(IEffect effect){
		this.effect = effect;
		icon.sprite = effect.icon;
		CD.text = effect.time.ToString();
		timeCD = effect.time;
	}
	private void FixedUpdate() {
		if(timeCD > 0) {
			timeCD = effect.timeReal;
			CD.text = timeCD.ToString("F1");
		} else {
			CD.text = string.Empty;
		}
	}
}
