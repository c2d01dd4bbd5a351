// Stand-in for Unity's engine loop: the animation, audio and particle clocks stepped each frame.
using System.Linq;

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void StepClocks(float dt)
        {
            foreach (var a in Live<Animation>().ToList())
                if (a && a.enabled && a.gameObject.activeInHierarchy) a.Step(dt);
            foreach (var a in Live<Animator>().ToList())
                if (a && a.enabled && a.gameObject.activeInHierarchy) a.Step(dt);
            foreach (var s in Live<AudioSource>().ToList())
                if (s && s.enabled && s.gameObject.activeInHierarchy) s.Step(Time.unscaledDeltaTime);
            foreach (var p in Live<ParticleSystem>().ToList())
                if (p && p.gameObject.activeInHierarchy) p.Step(dt);
        }

        static partial void ResetClocks()
        {
            AudioListener.volume = 1f;
            AudioListener.pause = false;
        }
    }
}
