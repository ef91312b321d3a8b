/*
 * An empty Unity component that holds no data or behaviour of its own.
 */
using UnityEngine;

public class CreatureDamageIndicator : MonoBehaviour
{
}
