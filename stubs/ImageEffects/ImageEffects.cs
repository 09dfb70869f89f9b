// Stand-in for UnityStandardAssets.ImageEffects: camera effects the game switches on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour { }
    public class ContrastStretch : MonoBehaviour { }
}
