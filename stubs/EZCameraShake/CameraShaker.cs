// Stand-in for the EZ Camera Shake asset (EZCameraShake): plain replacement on the camera that logs
// each shake; the camera does not move.
using System;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        void Awake() { Instance = this; }

        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Console.WriteLine(FormattableString.Invariant($"CameraShaker: shake {magnitude} {roughness} {fadeInTime} {fadeOutTime}"));
        }
    }
}
