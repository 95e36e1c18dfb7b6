// Stand-in for the engine (UnityEngine): particles, audio and animation. Nothing plays; the objects hold
// what is set on them.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public MainModule main { get; } = new MainModule();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();

        public void Play(bool withChildren) { }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { }

        /// <summary>
        /// A class that just keeps what is set; in Unity the modules are structs that pass each
        /// value on to the particle system.
        /// </summary>
        public class MainModule
        {
            public MinMaxGradient startColor = Color.white;
        }

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public MinMaxGradient color = Color.white;
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color;
            public Color colorMin;
            public Color colorMax;
            public Gradient gradient;
            public Gradient gradientMin;
            public Gradient gradientMax;

            public static implicit operator MinMaxGradient(Color color) =>
                new MinMaxGradient { mode = ParticleSystemGradientMode.Color, color = color };
        }
    }

    public enum ParticleSystemGradientMode
    {
        Color,
        Gradient,
        TwoColors,
        TwoGradients
    }

    public enum ParticleSystemStopBehavior
    {
        /// <summary>
        /// Unity also has StopEmitting.
        /// </summary>
        StopEmittingAndClear
    }

    public class AudioSource : Behaviour
    {
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        /// <summary>The controller's parameters (set by whoever builds the animated object).</summary>
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public enum AnimatorControllerParameterType
    {
        /// <summary>
        /// Unity also has Float, Int and Bool.
        /// </summary>
        Trigger
    }
}
