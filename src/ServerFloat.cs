/// <summary>
/// A remote float that is looked up on every read of content, with m_default used when no enabled
/// provider holds the key.
/// </summary>
public class ServerFloat : ServerVar
{
	float		m_default;

	public ServerFloat(string _key, float _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) : base(_key, _type)
	{
		m_default = _default;
	}

	public float content
	{
		get
		{
			ServerProvider p = Source();
			return p != null ? p.GetFloat(key, m_default) : m_default;
		}
	}
}
