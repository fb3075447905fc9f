/// <summary>
/// A remote string read through Source on every access of content. A provider that holds the key
/// still receives m_default through GetString.
/// </summary>
public class ServerString : ServerVar
{
	string		m_default;

	public ServerString(string _key, string _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) : base(_key, _type)
	{
		m_default = _default;
	}

	public string content
	{
		get
		{
			ServerProvider p = Source();
			return p != null ? p.GetString(key, m_default) : m_default;
		}
	}
}
