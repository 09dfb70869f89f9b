using UnityEngine;

//The mobs a depth of a location may spawn
[System.Serializable]
public class LevelLists
{
    public GameObject[] mobsList;
}
