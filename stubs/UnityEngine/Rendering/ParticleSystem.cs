// Stand-in for Unity's ParticleSystem (UnityEngine): keeps play state and emission settings; nothing is simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float startLifetime = 5f, startSpeed = 5f;
        MinMaxCurve rate = new MinMaxCurve { constantMin = 10f, constantMax = 10f };
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public EmissionModule emission => new EmissionModule { ps = this };
        public struct MinMaxCurve { public float constantMin, constantMax; }
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve rate { get { return ps.rate; } set { ps.rate = value; } }
        }
    }
}
