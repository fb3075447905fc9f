/// <summary>
/// A remote bool that is looked up anew on each read of content, falling back to m_default when
/// Source finds no provider.
/// </summary>
public class ServerBool : ServerVar
{
	bool		m_default;

	public ServerBool(string _key, bool _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) : base(_key, _type)
	{
		m_default = _default;
	}

	public bool content
	{
		get
		{
			ServerProvider p = Source();
			return p != null ? p.GetBool(key, m_default) : m_default;
		}
	}
}
