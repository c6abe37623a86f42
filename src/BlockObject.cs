/*
 * Links a scene object to the Race.Block data that Race reads from it.
 */
using UnityEngine;

public class BlockObject : MonoBehaviour
{
    public Race.Block thisBlock;
}
