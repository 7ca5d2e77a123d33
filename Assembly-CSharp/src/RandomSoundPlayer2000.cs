/*
 * Plays one clip, chosen by index from its list, through its source at a given pitch.
 */
using UnityEngine;

public class RandomSoundPlayer2000 : MonoBehaviour
{
    public AudioSource source;
    [SerializeField] AudioClip[] clips;

    public void JustPlayAt(int index, float pitch)
    {
        source.clip = clips[index];
        source.pitch = pitch;
        source.Play();
    }
}
