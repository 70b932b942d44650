/*
 * Blurs the rendered frame at reduced resolution by passing it through the blur material
 * repeatedly.
 */
using UnityEngine;

namespace Zaltanix.Core.ImageEffects
{
    public class BlurEffect : MonoBehaviour
    {
        public Material blurMaterial;
        [Range(0,10)]
        public int iterations;
        [Range(0,4)]
        public int downResolution;

        void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            // Each shift halves the size, so a 1920x1080 source with downResolution 2 is blurred
            // at 480x270.
            int width = src.width >> downResolution;
            int height = src.height >> downResolution;
            
            RenderTexture tempBuffer = RenderTexture.GetTemporary(width, height);
            Graphics.Blit(src, tempBuffer);
            for (int i = 0; i < iterations; i++)
            {
                // Each pass writes a new temporary and releases the one it read, and the last is
                // released after the final copy, so no temporary is left held.
                RenderTexture aux = RenderTexture.GetTemporary(width, height);
                Graphics.Blit(tempBuffer, aux, blurMaterial);
                RenderTexture.ReleaseTemporary(tempBuffer);
                tempBuffer = aux;
            }
            Graphics.Blit(tempBuffer, dst);
            RenderTexture.ReleaseTemporary(tempBuffer);
        }
    }
}
