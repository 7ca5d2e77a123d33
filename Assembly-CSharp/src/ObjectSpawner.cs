/*
 * A component with no members; GameScene adds one to the scene.
 */
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
}
