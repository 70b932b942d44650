/*
 * Gives callers simple hooks on one object: start or stop one of the serialized particle systems
 * by its array index, where any index outside 0 to Length − 1 is silently ignored, or deactivate
 * the GameObject.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class AnimatorHelper : MonoBehaviour
    {
        [SerializeField] private ParticleSystem[] _particles;

        public void PlayParticle(int index)
        {
            if (index < 0 || index > _particles.Length - 1)
                return; 
            _particles[index].Play();
        }

        public void StopParticle(int index)
        {
            if (index < 0 || index > _particles.Length - 1)
                return; 
            _particles[index].Stop();
        }

        public void HideGameObject()
        {
            gameObject.SetActive(false);
        }

        public void PlaySound(string soundName)
        {
            
        }
    }
}
