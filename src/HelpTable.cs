/*
 * Holds tutorial IDs, a GameManager reference and a range flag, with no methods.
 */
using UnityEngine;

public class HelpTable : MonoBehaviour
{
    public string tutorialID;

    GameManager GM;
    public string[] randomTutorials;

    bool inRange;
}
