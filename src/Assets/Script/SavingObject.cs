using System;
using UnityEngine;

/// <summary>
/// Структура для сохранения. Если ищёшь сохранение персонажа, смотри SavingPerson
/// </summary>

[System.Serializable]
[SerializeField]
[DisallowMultipleComponent]
public class SavingObject : MonoBehaviour
{
    /// <summary>
    /// Unity creates components itself; this constructor sets no fields.
    /// </summary>
    public SavingObject() { }

    /// <summary>
    /// Путь от Prefabs до префаба объекта
    /// </summary>
    public string path;
}
