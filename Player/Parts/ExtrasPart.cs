/*
 * Builds two scene setups under a given root. For the boot scene it adds a SetupTargetFrameRate
 * object. For the market scene it adds a tagged main camera with an image effect, and a second
 * camera whose SnapshotCamera renders into a screen-sized texture that a BlurEffect on the same
 * object processes.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Core.Utils;
using Zaltanix.Core.ImageEffects;
using Zaltanix._GameArt.Core.ImageEffects;
using Zaltanix.Game.Scripts.Utils;

namespace Player
{
    /// <summary>The frame-rate setup of the boot scene and the market's camera effects.</summary>
    public class ExtrasPart : HostPart
    {
        public override void BuildBootScene(Transform root, DiContainer container)
        {
            var frameRate = new GameObject("SetupTargetFrameRate");
            // Passing false keeps the new object's local position, rotation and scale as they were
            // rather than preserving its world pose under root.
            frameRate.transform.SetParent(root, false);
            frameRate.AddComponent<SetupTargetFrameRate>();
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            var worldCamera = new GameObject("MarketCamera");
            // The "MainCamera" tag is what Unity's Camera.main looks up, so code asking for the
            // main camera gets this one.
            worldCamera.tag = "MainCamera";
            worldCamera.transform.SetParent(root, false);
            worldCamera.AddComponent<Camera>();
            worldCamera.AddComponent<CameraImageEffect>().EffectMaterial = new Material((Shader)null);

            // The camera that takes the blurred snapshot shown behind the menus.
            var snapshot = new GameObject("SnapshotCamera");
            snapshot.transform.SetParent(root, false);
            snapshot.AddComponent<Camera>();
            var snapshotCamera = snapshot.AddComponent<SnapshotCamera>();
            snapshotCamera.resolutionDownsampling = 2;
            snapshotCamera.exposureTime = 0.1f;
            // The texture is sized from the screen at build time with no depth buffer, and it is
            // not resized if the screen changes later.
            snapshotCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 0);
            var blur = snapshot.AddComponent<BlurEffect>();
            blur.blurMaterial = new Material((Shader)null);
            blur.iterations = 2;
            blur.downResolution = 1;
        }
    }
}
