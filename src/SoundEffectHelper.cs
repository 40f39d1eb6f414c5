/*
 * Holds a single sound name on a GameObject, with no behavior.
 */
using UnityEngine;

public class SoundEffectHelper : MonoBehaviour
{
    public string soundName;
}
