/*
 * Central registry of remote configuration variables and of the providers that supply them. The
 * providers property lazily builds the provider list and an index from ProviderType to list
 * position. Initialize sets up each provider and TryConnect asks each one to connect. The typed
 * GetVar overloads return a registered variable by key or build one from a default. Providers
 * report completion through OnProcessed, which runs the callbacks collected by RegisterCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;
using System;



public static class ServerConfigs
{



    /// <summary>
    /// None and Any sit outside the provider numbers; GetVar defaults to Any.
    /// </summary>
    public enum ProviderType
    {
        DDNA = 0,
        Firebase = 1,
        GameAnalytics = 2,
        None = 100,
        Any = 101

    }


    static Dictionary<string, ServerVar> m_serverVars = null;
    static List<ServerProvider> m_providers = null;
    static Dictionary<ProviderType,int> providerIndex = null;


    static Action onProcessed;

    public static Dictionary<string, ServerVar> serverVars
    {
        get {

            if (m_serverVars == null)
            {
                // Created on first access with room for 500 entries, so RegisterVar can run before
                // Initialize.
                m_serverVars = new Dictionary<string, ServerVar>(500);
            }
            return m_serverVars;
        }
    }

    public static List<ServerProvider> providers
    {
        get
        {
            if (m_providers == null)
            {
                m_providers = new List<ServerProvider>(8);
                m_providers.Add(new ServerProvider_Firebase());

               

                m_providers.Add(new ServerProvider_GameAnalytics());
                // providerIndex is only built here; providers[p] re-enters this getter but gets
                // the list already stored, so each provider's own type maps to its position: 0 for
                // the Firebase provider and 1 for GameAnalytics.
                providerIndex = new Dictionary<ProviderType, int>(8);
                for (int p = 0; p < m_providers.Count; p++)
                {
                    providerIndex.Add(providers[p].provider,p);
                }

            }

            return m_providers;
        }

    }
    public static int Index(ProviderType _provider)
    {
        // Requires providers to have been read first, because providerIndex stays null until then;
        // an unregistered type logs an error and returns -1.
        if (providerIndex.ContainsKey(_provider))
        {
            return providerIndex[_provider];
        }
        else
        {
            Debug.LogError("BELNOREN: PROVIDER NOT REGISTERED!");
            return -1;
        }
    }



    public static void Initialize()
    {

        foreach (ServerProvider p in providers)
        {
            p.Initialize();
        }

        // The results are discarded; the string overload is chosen, so these yield ServerString
        // values with default test1 unless the keys are already registered.
        GetVar("test", "test1", ProviderType.Any);
        GetVar("test2", "test1", ProviderType.Any);
    }





    public static void RegisterVar(ServerVar _variable)
    {
        // Dictionary.Add throws ArgumentException when the key is already registered.
        serverVars.Add(_variable.key, _variable);
    }


    public static ServerInt GetVar(string _key, int _default, ProviderType _type = ProviderType.Any)
    {
        ServerInt result;
        if (serverVars.ContainsKey(_key))
        {
            // as yields null when the key holds a different variable type, for example a
            // ServerBool asked for as a ServerInt.
            result = serverVars[_key] as ServerInt;
        }
        else
        {
            // A key not yet registered gets a new variable built from the default and the provider
            // type.
            result = new ServerInt(_key, _default, _type);
        }
        return result;
    }

    public static ServerBool GetVar(string _key, bool _default, ProviderType _type = ProviderType.Any)
    {
        ServerBool result;
        if (serverVars.ContainsKey(_key))
        {
            result = serverVars[_key] as ServerBool;
        }
        else
        {
            result = new ServerBool(_key, _default, _type);
        }
        return result;
    }

    public static ServerFloat GetVar(string _key, float _default, ProviderType _type = ProviderType.Any)
    {
        ServerFloat result;
        if (serverVars.ContainsKey(_key))
        {
            result = serverVars[_key] as ServerFloat;
        }
        else
        {
            result = new ServerFloat(_key, _default, _type);
        }
        return result;
    }

    public static ServerString GetVar(string _key, string _default, ProviderType _type = ProviderType.Any)
    {
        ServerString result;
        if (serverVars.ContainsKey(_key))
        {
            result = serverVars[_key] as ServerString;
        }
        else
        {
            result = new ServerString(_key, _default, _type);
        }
        return result;
    }


    public static void RegisterCallback(Action _callback)
    {
        onProcessed += _callback;

        foreach (ServerProvider p in providers)
        {
            // The callback runs at once for each provider whose getFirst is set, so with two such
            // providers it runs twice before any later OnProcessed.
            if (p.getFirst)
            {
                _callback();
            }
        }


    }

    public static void TryConnect()
    {
        foreach (ServerProvider p in providers)
        {
            p.TryConnect();
        }
    }


    public static void OnProcessed(ServerConfigs.ProviderType _provider)
    {
        // Runs every registered callback whichever provider finished; with none registered it does
        // nothing.
        if (onProcessed != null)
        {
            onProcessed();
        }
    }




    
}
