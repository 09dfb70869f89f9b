/*
 * Records a target's position every physics step and, in the editor, draws the points in Path as
 * red squares.
 */
using Pathfinding;
using Pathfinding.RVO;
using System.Collections.Generic;
using UnityEngine;

public class AI_test : MonoBehaviour {

    public Transform target;
    private GameManager GM;
    private List<Vector2> Path;
    private Vector3 oldPos;
    private void Start()
    {
        GM = FindObjectOfType<GameManager>();
        oldPos = target.position;
    }

    private void FixedUpdate()
    {

        // oldPos only changes when the target has actually moved since the last step.
        if (target.position!=oldPos)
        {
            oldPos = target.position;
        }

    }

    private void OnDrawGizmos()
    {
        if (Path!=null)
        {
            Gizmos.color = Color.red;
            foreach (var item in Path)
            {
                // Vector2.one/2 becomes a 0.5 by 0.5 size with zero depth.
                Gizmos.DrawCube(item,Vector2.one/2);
            }
        }
    }
}
