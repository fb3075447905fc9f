// Stand-in for UnityEngine.ParticleSystem: keeps its module settings; nothing is emitted, simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;
		}

		// The modules are views on their system, as in Unity: setting a module's property sets it on the system.
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return system.rateOverTime; } set { system.rateOverTime = value; } }
		}

		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public Transform customSimulationSpace { get { return system.customSimulationSpace; } set { system.customSimulationSpace = value; } }
			public float simulationSpeed { get { return system.simulationSpeed; } set { system.simulationSpeed = value; } }
		}

		[SerializeField] bool emissionEnabled = true;
		[SerializeField] MinMaxCurve rateOverTime = new MinMaxCurve { constant = 10f };
		[SerializeField] Transform customSimulationSpace;
		[SerializeField] float simulationSpeed = 1f;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
		public void Simulate(float t) { }
		public void Emit(int count) { }
	}
}
