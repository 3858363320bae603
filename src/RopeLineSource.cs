/*
 * Marks a line object with the Rope that created it.
 */
using UnityEngine;

public class RopeLineSource : MonoBehaviour
{
    public Rope sourceRope;
}
