/*
 * Delegate types for note playback, preview progress, plain floats and loaded audio clips.
 */
using UnityEngine;

namespace QuaroNor
{
    public delegate void OnPreviewProgress(float percent);
    public delegate void OnNotePlayed(float duration);
    public delegate void FloatCallback(float value);
    public delegate void AudioClipCallback(AudioClip clip);
}
