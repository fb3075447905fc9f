// A remote-config value: its key, the compiled-in default (in the subclasses) and the provider(s) it is read from
public abstract class ServerVar
{
	public string							key;
	public ServerConfigs.ProviderType		providerType;

	protected ServerVar(string _key, ServerConfigs.ProviderType _type)
	{
		key = _key;
		providerType = _type;

		if (!ServerConfigs.serverVars.ContainsKey(_key))
		{
			ServerConfigs.RegisterVar(this);
		}
	}

	// The first provider (in ServerConfigs order, or the one asked for) that is enabled and holds the key; null for the default
	protected ServerProvider Source()
	{
		if (providerType == ServerConfigs.ProviderType.None)
		{
			return null;
		}

		foreach (ServerProvider p in ServerConfigs.providers)
		{
			if ((providerType == ServerConfigs.ProviderType.Any || p.provider == providerType) && p.Enabled() && p.HasValue(key))
			{
				return p;
			}
		}
		return null;
	}
}
