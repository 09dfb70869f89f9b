/*
 * On use, shows a help entry through GameManager. When tutorialID is left empty, Initialize picks
 * one of randomTutorials at random.
 */
using UnityEngine;

public class UO_TableTutorial : IUO
{
    public string tutorialID;
    private GameManager GM;
    public string[] randomTutorials;
    private bool inRange;

    public override void Initialize()
    {
        GM = FindObjectOfType<GameManager>();
        if (tutorialID == string.Empty)
            tutorialID = randomTutorials[Random.Range(0, randomTutorials.Length)];
    }


    public override void OnUse()
    {
        GM.HelpShow(tutorialID);
    }
}
