using EvbeNia;
using EvbeNia.LGJSONNODES;
using UnityEngine;

/// <summary>
/// This can be reset to init static data to previous value.  This goes against readonly sematics but is what we want.
/// 
/// 3 cases:
/// 1) LocalData and newData supplied (server has new data, we have our own)
/// 2) LocalData only (we aren't connected to server, but have our own)
/// 3) DefaultData only (we aren't connected to server, and don't have our own)
/// When new data is supplied, store it off as the latest.
/// Use LocalData if it exists, otherwise use DefaultData.
/// </summary>
public abstract class LgStaticGameData : LgBaseClass
{
  protected LgStaticGameData()
  {
  }

  protected static System.Object InitStaticData(System.Object dynamicData, string defaultData, string prefKey)
  {
    System.Object resultData = null;
    // Every key is stored under a "_static_data" suffix, so callers pass only the base name.
    prefKey += "_static_data";
    if (dynamicData == null)
    {
      string base64String;
      string resultString = null;
      if (resultString != null && resultString.Length > 0)
      {
        LgBaseClass.DebugLogWarning("Reading locally saved data for: " + prefKey);
        base64String = resultString;
      }
      else
      {
        // Built-in defaults arrive base64-encoded and are decoded to JSON text before parsing.
        base64String = SimpleNode.DecodeFrom64(defaultData);
      }
      // The decoded JSON text becomes the result, so a malformed default fails here.
      resultData = JSON.JsonDecode(base64String);
    }
    else
    {
      resultData = (dynamicData);
      // Supplied data is returned as is and also saved as JSON under the suffixed key.
      PlayerPrefs.SetString(prefKey, JSON.JsonEncode(resultData));
    }
    return resultData;
  }
}
