/*
 * Subclass of AIController that adds no members of its own.
 */
using UnityEngine;

public class AI_Pet : AIController
{
}
