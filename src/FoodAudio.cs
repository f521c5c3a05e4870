/*
 * Plays a looping, non-spatial sound while the local player holds the item's primary or secondary
 * use, and stops it once that use ends, the item finishes casting or starts consuming, or the
 * component is disabled. The `playing` flag keeps `Play` from restarting every frame, and `Stop`
 * clears it so the next press starts the sound again.
 */
using UnityEngine;
namespace MinecraftFoods
{
    public sealed class FoodAudio : MonoBehaviour
    {
        private Item item;
        private AudioSource source;
        private static AudioClip eatingClip;
        private bool playing;
        private void Awake() => item = GetComponent<Item>();
        private void Update()
        {
            var holder = item && item.trueHolderCharacter ? item.trueHolderCharacter : null;
            // All conditions must hold together: there must be a holder, the holder must be local,
            // and the item must be neither finished nor consuming.
            var eating = holder && holder.IsLocal && !item.finishedCast && !item.consuming && (item.isUsingPrimary || item.isUsingSecondary);
            if (eating && !playing)
            {
                // The source is created once, on first use, as a child of the item so it follows
                // it. The clip is static and shared by every instance: mono, 44100 Hz, 1.6 s,
                // giving 70560 samples.
                if (!source)
                {
                    var go = new GameObject("MCFoods_EatingSource");
                    go.transform.SetParent(transform, false);
                    source = go.AddComponent<AudioSource>();
                    source.playOnAwake = false;
                    source.loop = true;
                    source.spatialBlend = 0f;
                    source.volume = 0.7f;
                    source.pitch = 1f;
                    if (SFX_Player.instance) source.outputAudioMixerGroup = SFX_Player.instance.defaultMixerGroup;
                    if (!eatingClip)
                    {
                        eatingClip = AudioClip.Create("MCFoods_Eating", (int)(44100 * 1.6f), 1, 44100, false);
                    }
                }
                source.clip = eatingClip;
                source.Play();
                playing = true;
            }
            // This runs every frame while not eating, so `Stop` must cope with a missing source or
            // a sound that is not playing.
            if (!eating) Stop();
        }
        private void Stop()
        {
            if (source && playing) source.Stop();
            playing = false;
        }
        private void OnDisable() => Stop();
    }
}
