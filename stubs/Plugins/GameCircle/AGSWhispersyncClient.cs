// Stand-in for the Whispersync part of Amazon's GameCircle plug-in (AGSWhispersyncClient and its game data map): there is no
// Amazon cloud here. The game data's strings are kept in memory for the whole run, as the cloud would keep them across
// restarts. Synchronize answers a frame later through UnityEngine.SignInServices: already synchronized, or the sync failed
// when the services refuse (and never when they are offline).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AGSWhispersyncClient
{
    private static readonly AGSGameDataMap s_gameData = new AGSGameDataMap();

    public static event Action OnAlreadySynchronizedEvent;
    public static event Action OnDataUploadedToCloudEvent;
    public static event Action OnDiskWriteCompleteEvent;
    public static event Action OnFirstSynchronizeEvent;
    public static event Action OnNewCloudDataEvent;
    public static event Action OnSyncFailedEvent;
    public static event Action OnThrottledEvent;

    public static AGSGameDataMap GetGameData()
    {
        return s_gameData;
    }

    public static void Synchronize()
    {
        SignInServices.Answer(() =>
        {
            if (SignInServices.Refuse)
            {
                OnSyncFailedEvent?.Invoke();
            }
            else
            {
                OnAlreadySynchronizedEvent?.Invoke();
            }
        });
    }

    /// <summary>The values are in the (in-memory) cloud as soon as they are set.</summary>
    public static void Flush()
    {
    }
}

public class AGSGameDataMap : IDisposable
{
    internal readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

    public HashSet<string> GetLatestStringKeys()
    {
        return new HashSet<string>(m_strings.Keys);
    }

    public AGSSyncableString GetLatestString(string name)
    {
        return new AGSSyncableString(this, name);
    }

    public void Dispose()
    {
    }
}

public class AGSSyncableString : IDisposable
{
    private readonly AGSGameDataMap m_map;
    private readonly string m_name;

    internal AGSSyncableString(AGSGameDataMap map, string name)
    {
        m_map = map;
        m_name = name;
    }

    /// <summary>Setting null clears the value.</summary>
    public void Set(string value)
    {
        if (value == null)
        {
            m_map.m_strings.Remove(m_name);
        }
        else
        {
            m_map.m_strings[m_name] = value;
        }
    }

    public bool IsSet()
    {
        return m_map.m_strings.ContainsKey(m_name);
    }

    public string GetValue()
    {
        string value;
        return m_map.m_strings.TryGetValue(m_name, out value) ? value : null;
    }

    public void Dispose()
    {
    }
}
