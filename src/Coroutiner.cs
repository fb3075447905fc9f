// The one persistent coroutine host of the static classes (Octahedron, SocialManager):
// a CoroutineCaller made on first use and kept across scenes.
public static class Coroutiner
{
	static CoroutineCaller instance;

	public static CoroutineCaller Instance
	{
		get
		{
			if (instance == null) instance = CoroutineCaller.Create();
			return instance;
		}
	}
}
