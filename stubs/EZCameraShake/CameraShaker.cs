// Stand-in for the EZ Camera Shake asset (EZCameraShake): plain replacement on the camera that logs
// each shake and keeps the last one; the camera does not move.
using System;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        public int Shakes;
        public float LastMagnitude, LastRoughness, LastFadeInTime, LastFadeOutTime;

        void Awake() { Instance = this; }

        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Shakes++;
            (LastMagnitude, LastRoughness, LastFadeInTime, LastFadeOutTime) = (magnitude, roughness, fadeInTime, fadeOutTime);
            Console.WriteLine(FormattableString.Invariant($"CameraShaker: shake {magnitude} {roughness} {fadeInTime} {fadeOutTime}"));
        }
    }
}
