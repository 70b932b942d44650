/*
 * Passes each frame the attached camera renders, in edit mode too, through EffectMaterial's shader
 * before display.
 */
using UnityEngine;

namespace Zaltanix._GameArt.Core.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class CameraImageEffect : MonoBehaviour
    {
        public Material EffectMaterial;
        
        protected void OnRenderImage(RenderTexture source, RenderTexture target)
        {
            Graphics.Blit(source, target, EffectMaterial);
        }
    }
}
