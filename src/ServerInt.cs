/// <summary>
/// A remote int that is read through Source each time content is accessed, giving m_default when no
/// provider matches.
/// </summary>
public class ServerInt : ServerVar
{
	int		m_default;

	public ServerInt(string _key, int _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) : base(_key, _type)
	{
		m_default = _default;
	}

	public int content
	{
		get
		{
			ServerProvider p = Source();
			return p != null ? p.GetInt(key, m_default) : m_default;
		}
	}
}
