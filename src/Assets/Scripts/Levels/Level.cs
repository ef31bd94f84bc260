/*
 * Holds per-level data: the x/z bounds that planes are clamped to, and the level's destination
 * points.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour {
    public Vector2 levelBoundaries;
    public List<GameObject> allDestinationPoints = new List<GameObject>();

    // Use this for initialization
    void Start () {

    }
}
