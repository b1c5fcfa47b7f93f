// Stands in for the particle-effects package's ParticleSystems component: plays or stops the engine particle systems under it.
using UnityEngine;

namespace MirzaBeig.ParticleSystems
{
    public class ParticleSystems : MonoBehaviour
    {
        public void play()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.Play(false);
        }

        public void stop()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.Stop(false);
        }
    }
}
