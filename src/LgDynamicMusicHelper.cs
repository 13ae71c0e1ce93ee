using System.Collections.Generic;
using EvbeNia;
using System;

/// <summary>
/// A utility class to apply music settings that have been loaded up, just for the sake of shorter, simpler code.
/// This class has no knowledge of what music settings are being applied.
/// </summary>
public static class LgDynamicMusicHelper
{
    /// <summary>
    /// Set of global settings tied to a single reference name
    /// </summary>
    private static Dictionary<string, TrackSetting[]> musicSettings;

    static LgDynamicMusicHelper()
    {
        musicSettings = new Dictionary<string, TrackSetting[]>();
    }
    public class TrackSetting
    {
        public TrackSetting(string name, float volume,bool bFadeToOff = false)
        {
            this.name = name;
            this.volume = volume;
            this.bFadeToOff = bFadeToOff;
        }
        public string name;
        public float volume;
        public bool bFadeToOff;
    }

    public static void AddSettings(string name, TrackSetting[] settings)
    {
        LgBaseClass.DebugAssert(settings != null && name != null && name.Length > 0, "Invalid args");
        // Dictionary.Add throws if the name is already registered; settings cannot be replaced.
        musicSettings.Add(name, settings);
    }

    public static string LastSettingsApplied;


    public static bool ApplySettings(string name)
    {
        bool bFoundAndSuccess = false;

        if (!String.IsNullOrEmpty(name) && musicSettings != null && musicSettings.ContainsKey(name))
        {
            LgBaseClass.DebugLog("applying settings: " + name, "LgDynamicMusicHelper");
            TrackSetting[] settings = musicSettings[name];
            if (settings != null)
            {
                for (int i = 0; i < settings.Length; i++)
                {
                    TrackSetting setting = settings[i];
                    // A volume of exactly 0 means turn the track off: fade it out when bFadeToOff
                    // is set, otherwise keep it playing at volume 0. A track that is not playing
                    // is left alone.
                    if (setting.volume == 0)
                    {
                        LgAudioChannelFsm channel = LgAudioManager.GetChannelForSound(setting.name);
                        if (channel != null)
                        {
                            if (setting.bFadeToOff)
                            {
                                LgBaseClass.DebugLog("Stopping music: " + channel.instance.name, "LgDynamicMusicHelper");
                                channel.StopSound();
                            }
                            else
                            {
                                channel.instance.finalVolume = setting.volume;
                            }
                        }
                    }
                    else
                    {
                        // Any non-zero volume starts the track if it is missing or fading out.
                        LgAudioChannelFsm channel = FindOrCreateChannel(setting.name);

                        if (channel != null)
                        {
                            channel.instance.finalVolume = setting.volume;
                        }
                    }
                }

                bFoundAndSuccess = true;
                // Set only when the name was found and its settings were non-null.
                LastSettingsApplied = name;
            }
        }
        else
        {
            LgBaseClass.DebugLogWarning("Audio setting not found: " + name, "LgDynamicMusicHelper");
        }

        return bFoundAndSuccess;
    }


    private static LgAudioChannelFsm FindOrCreateChannel(string name)
    {
        LgAudioChannelFsm channel = LgAudioManager.GetChannelForSound(name);
        // A stopping channel counts as missing, so a new instance is started rather than reusing
        // one that is fading out.
        if (channel == null || channel.IsStopping())
        {
            int instanceId = LgAudioManager.PlayMusic(name); // the stopping music keeps its fade out
            // Looked up by the new instance's id, since a lookup by name may find the stopping
            // channel first.
            channel = LgAudioManager.GetChannelForSound(instanceId);
            if (channel != null)
            {
                LgBaseClass.DebugLog("Creating music: " + channel.instance.name, "LgDynamicMusicHelper");
            }
        }
        return channel;
    }
}
