/*
 * Acts as a configuration value source whose getters all hand back the caller's default, with
 * HasValue reporting false and the lifecycle hooks doing nothing, so a plain instance answers
 * every lookup with a fallback until a subclass overrides these methods.
 */
using UnityEngine;

public class ServerProvider
{
	protected float			lastTime;
	protected bool			initialized;
	protected ServerInt		minutesInterval;

	protected const int		minutesIntervalOriginal = 60;

	public ServerConfigs.ProviderType		provider;

	public bool								getFirst;

	public ServerProvider()
	{
	}

	public virtual void Initialize()
	{
		
	}

	public virtual void TryConnect()
	{

	}

	public virtual void Process()
	{

	}

	public virtual string Name()
	{
		return "void";
	}

	public virtual bool Enabled()
	{
		return true;
	}

	public virtual bool HasValue(string _key)
	{
		return false;
	}

	/// <summary>
	/// Returns _default unchanged, so GetInt("x", 5) gives 5.
	/// </summary>
	public virtual int GetInt(string _key, int _default)
	{
		return _default;
	}

	public virtual string GetString(string _key, string _default)
	{
		return _default;
	}

	public virtual float GetFloat(string _key, float _default)
	{
		return _default;
	}

	public virtual bool GetBool(string _key, bool _default)
	{
		return _default;
	}


	/// <summary>
	/// Index comes from ServerConfigs.Index applied to the provider field, so provider must be set
	/// before this is called.
	/// </summary>
	public int Index()
	{
		return ServerConfigs.Index(provider);
	}

	public virtual void DebugMenu(float _x, float _y)
	{
	}
}
