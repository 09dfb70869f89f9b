// Stand-in for the Super Fast Soft Shadows 2D lights (SFLight, SFRenderer): settings holders; nothing is lit.
using UnityEngine;

public class SFLight : MonoBehaviour { }

public class SFRenderer : MonoBehaviour
{
    public Color ambientLight;
    public bool shadows;
}
