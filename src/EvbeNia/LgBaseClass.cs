/*
 * Static helpers shared by game code, plus a plain settings holder. Logging writes to the Unity
 * console and, when a debug manager instance exists, to that manager too. Assertions go to LgCore
 * and texture and material lookups go to LgAssetManager. The rest are self-contained helpers for
 * scene and hierarchy searches, time arithmetic, string-to-value parsing, random picks and version
 * comparison. EvbeNiaParams only holds public settings fields with defaults from its initializers
 * and constructor.
 */
using System;

using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Linq;

namespace EvbeNia
{
	/// <summary>
	/// Holds only static members, so derived classes and outside callers use it as a namespace of
	/// utilities and never need an instance.
	/// </summary>
	public abstract class LgBaseClass //abstract on purpose
	{
		protected LgBaseClass()
		{
		}

		/// <summary>
		/// Calls to these private wrappers, and the evaluation of their arguments, are removed
		/// unless ENABLE_OUTPUT is defined where they are called. The public log methods still
		/// reach the debug manager either way.
		/// </summary>
		[Conditional("ENABLE_OUTPUT")] // <-- replaces #if (ENABLE_OUTPUT) ... #endif
		private static void UnityDebugLog( string message )
		{
			UnityEngine.Debug.Log( message );
		}
		
		[Conditional("ENABLE_OUTPUT")] // <-- replaces #if (ENABLE_OUTPUT) ... #endif
		private static void UnityDebugLogWarning( string message )
		{
			UnityEngine.Debug.LogWarning( message );
		}
		
		[Conditional("ENABLE_OUTPUT")] // <-- replaces #if (ENABLE_OUTPUT) ... #endif
		private static void UnityDebugError( string message )
		{
			UnityEngine.Debug.LogError( message );
		}

		public static void DebugLog( string message )
		{
			DebugLog(message, "general");
		}

		public static void DebugLog(string message, string channel)
		{
		    // The debug manager gets the raw message and channel separately, while the console
		    // line carries the "[channel] " prefix, e.g. "[general] hello".
		    UnityDebugLog("[" + channel + "] " + message);

			// The null check lets logging work before the debug manager exists or after it is
			// gone.
			if(LgDebugManager.onlyInstance != null)
			{
			    LgDebugManager.onlyInstance.HandleDebugLog(message, channel);
			}
		}

		public static void DebugLogWarning( string message )
		{
			UnityDebugLogWarning( message );

			if(LgDebugManager.onlyInstance != null)
			{
				LgDebugManager.onlyInstance.HandleDebugLogWarning(message);
			}
		}

		public static void DebugLogWarning( string message, string channel )
		{
			// Unlike DebugLog, the channel is folded into the message here, so both the console
			// and the debug manager see the prefixed text.
			DebugLogWarning( "[" + channel + "] " + message);
		}

		/// <summary>
		/// Without ENABLE_ASSERTS every call site drops the call and its message concatenation, so
		/// methods such as FindGameObject just return null quietly.
		/// </summary>
		[Conditional("ENABLE_ASSERTS")] // <-- replaces #if (ENABLE_ASSERTS) ... #endif
		public static void DebugAssert( bool condition, string message )
		{
			LgCore.DebugAssert( condition, message );
		}

		[Conditional("ENABLE_ASSERTS")] // <-- replaces #if (ENABLE_ASSERTS) ... #endif
		public static void DebugAssert( string message )
		{
			LgCore.DebugAssert( false, message );
		}

		[Conditional("ENABLE_ASSERTS")] // <-- replaces #if (ENABLE_ASSERTS) ... #endif
		public static void DebugOnly(int i)
		{
		}
		
		public static bool IsDebug()
		{
			return LgCore.IsDebug();
		}

		public static bool IsPaused()
		{
			return LgCore.IsPaused();
		}

		public static bool IsEditor()
		{
			return LgCore.IsEditor();
		}

		public static bool IsOnline()
		{
			return LgOnlineManager.IsOnline();
		}

		public static GameObject TryFindGameObject(string name)
		{
			GameObject goFound = GameObject.Find( name );
			return(goFound);
		}

		public static GameObject FindGameObject(string name)
		{
			GameObject goFound = TryFindGameObject(name);
			DebugAssert( goFound != null, "Can't find expected game object: " + name );
			return(goFound);
		}
		
		public static ArrayList FindGameObjectChildrenByName(GameObject objName, string childNameContains)
		{
			ArrayList foundObjs = new ArrayList(10);
			// Only direct children are checked, not deeper descendants, and matching is a
			// case-sensitive substring test.
			for(int i = 0; i < objName.transform.GetChildCount(); i++)
			{
				if(objName.transform.GetChild(i).name.Contains(childNameContains))
				{
					foundObjs.Add(objName.transform.GetChild(i).gameObject);
				}
			}
			
			DebugAssert(foundObjs.Count != 0, "Didnt find any children by name: " + childNameContains);
			
			return(foundObjs);
		}
		
		public static GameObject[] FindGameObjectChildrenByNameAsArray(GameObject objName, string childNameContains)
        {
        	ArrayList foundGO = FindGameObjectChildrenByName(objName, childNameContains);
        	// Copies the matches into a typed array, which is empty when nothing matched.
        	return((GameObject[])foundGO.ToArray(typeof(GameObject)));
        }

		public static GameObject FindChildObject(GameObject thisGameObject, string childName, bool contains=true)
		{
			return FindChildObjectAssert(thisGameObject, childName, contains);
		}
		
		public static GameObject FindChildObjectAssert(GameObject thisGameObject, string childName, bool contains=true)
		{
			// Searches the whole subtree, including this object itself, through the recursive
			// Transform overload.
			Transform foundObject = FindChildObject(thisGameObject.transform, childName, contains);
		    DebugAssert(foundObject != null, "Cant locate child object: " + childName + " for parent: " + thisGameObject.name);
		    return foundObject.gameObject;
		}

		//recursive function to find object with given name
        public static Transform FindChildObject(Transform thisTransform, string childName, bool contains = true)
        {
            Transform foundObject = null;

            //check first case
            if (contains && thisTransform.name.Contains(childName))
            {
                return thisTransform;
            }
            else if (thisTransform.name == childName)
            {
                return thisTransform;
            }

            for (int i = 0; i < thisTransform.GetChildCount(); i++)
            {
                Transform child = FindChildObject(thisTransform.GetChild(i), childName, contains);
                if (child != null)
                {
                    foundObject = child;
                    break;
                }
            }

            return foundObject;
        }

		public static void HideChildMeshes(GameObject parent, bool bHide)
        {
        	DebugAssert(parent != null, "Null parent sent to HideChildMeshes");
        	
        	// Passing false skips inactive objects, so renderers under inactive children keep
        	// their state. A renderer on the parent itself is included.
        	MeshRenderer [] meshRenderers = parent.GetComponentsInChildren<MeshRenderer>(false);
        	foreach(MeshRenderer renderer in meshRenderers){
        		renderer.enabled = !bHide;
        	}
        	
        }

        public static UnityEngine.Texture FindTexture(string name)
        {
            //Note! does not actually set the surface texture
            UnityEngine.Texture tex = TryFindTexture(name);
            if (tex == null)
            {
                // GetCaller is only built on this failure path because walking the stack is slow.
                DebugAssert("Texture " + name + " not found, called from: " + GetCaller());
            }

            return (tex);
        }

        public static UnityEngine.Texture TryFindTexture(string name)
        {
            return (LgAssetManager.TryFindTexture(name));
        }

        public static UnityEngine.Material FindMaterial(string name)
        {
        	UnityEngine.Material mat = TryFindMaterial(name);
        	if(mat == null)
        	{
                DebugAssert( "Material " + name + " not found, called from: " + GetCaller());
        	}
        	
            return(mat);
        }

		public static UnityEngine.Material TryFindMaterial( string name )
		{
			return( LgAssetManager.TryFindMaterial( name ) );
		}
		
		public static double GetSecondsFromEpoch()
		{
			// The Unix epoch in UTC, so the result is fractional seconds since then, independent
			// of local time zone.
			DateTime wasTime = new DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc);
			DateTime curTime = System.DateTime.UtcNow;
			return((curTime - wasTime).TotalSeconds);
		}

		public static double GetMillisecondsFromEpoch()
		{
			DateTime wasTime = new DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc);
			DateTime curTime = System.DateTime.UtcNow;
			return((curTime - wasTime).TotalMilliseconds);
		}

		public static double GetTotalSeconds(int days, int hours, int minutes)
        {
            double totalSecs = 0.0d;
            // Worked example: days 1, hours 2, minutes 3 gives 180 + 7200 + 86400 = 93780 seconds.
            totalSecs = 60 * minutes;
            totalSecs += (3600 * hours);
            totalSecs += (86400 * days);

            return (totalSecs);
        }

        public static double GetTotalMilliseconds(int days, int hours, int minutes, int seconds)
        {
            // Seconds are added before scaling, e.g. (0, 1, 2, 3) gives 3723 s and then 3,723,000
            // ms.
            double totalMillisecs = GetTotalSeconds(days, hours, minutes) + seconds;
            totalMillisecs = totalMillisecs * 1000.0d;

            return (totalMillisecs);
        }

        public static double GetHoursFromSeconds(double seconds)
        {
            double hours = seconds / 3600.0d;
            return (hours);
        }

        //////////////////////////////
        /// conversion from strings
        public static valType ConvertString<valType>(string stringToConvert) where valType : IConvertible
        {
        	valType t;

            // Enums are parsed by name or numeric string, which ChangeType cannot do for enum
            // targets. Enum.Parse is case-sensitive here.
            if (typeof(valType).IsEnum) //handle enums
            {
                t = (valType)System.Enum.Parse(typeof(valType), stringToConvert);
            }
            else //any other convertible type
            {
                // ChangeType uses the current culture, so decimal separators in strings like "1.5"
                // depend on it. Bad input throws out of this method.
                t = (valType)System.Convert.ChangeType(stringToConvert, typeof(valType));
            }

            return (t);
        }

        public static arrayType[] ConvertStringArray<arrayType>(string[] stringArray) where arrayType : IConvertible
        {
            arrayType[] t = new arrayType[stringArray.Length];

            for (int k = 0; k < stringArray.Length; k++)
            {
                if (typeof(arrayType).IsEnum) //handle enums
                {
                    t[k] = (arrayType)System.Enum.Parse(typeof(arrayType), stringArray[k]);
                }
                else //any other convertible type
                {
                    t[k] = (arrayType)System.Convert.ChangeType(stringArray[k], typeof(arrayType));
                }
            }

            return (t);
        }

        public static arrayType[] ConvertStringArray<arrayType>(string stringToSplit, char deliminator) where arrayType : IConvertible
        {
            // RemoveEmptyEntries drops blanks, so "1,,2" with ',' yields two values, 1 and 2, not
            // three.
            string[] stringParts = stringToSplit.Split(new char[] { deliminator }, System.StringSplitOptions.RemoveEmptyEntries);
            return (ConvertStringArray<arrayType>(stringParts));
        }

        //////////////////////////////
        /// Random numbers
        public static float RandomFloat(float min, float max)
        {
            // Swapping lets callers pass bounds in either order, e.g. (5, 2) behaves like (2, 5).
            if (min > max)
            {
                float swap;
                swap = max;
                max = min;
                min = swap;
            }

            //generate value
            float rand = UnityEngine.Random.Range(min, max);

            //clamp value to range (paranoid)
            rand = Mathf.Clamp(rand, min, max);

            return (rand);
        }

        public static int RandomInt(int min, int max)
        {
            if (min > max)
            {
                int swap;
                swap = max;
                max = min;
                min = swap;
            }

            //generate value
            int rand = UnityEngine.Random.Range(min, max + 1);

            //clamp value to range (paranoid)
            rand = Mathf.Clamp(rand, min, max);

            return (rand);
        }

        public static float RandomFloat01()
        {
            return (RandomFloat(0.0f, 1.0f));
        }

        public static bool RandomBool()
        {
            // RandomInt(0, 1) returns 0 or 1, so true and false are equally likely.
            return (RandomInt(0,1) == 0);
        }

        public static string RandomString(string[] strings)
        {
            DebugAssert(strings != null, "Must provide valid array");
            // The integer Range excludes the length, so every index is valid for a non-empty
            // array.
            int index = UnityEngine.Random.Range(0, strings.Length);
            return (strings[index]);
        }

        //get call stack of who called this function and format it well outta here

        //note! this is really slow to call, only use on fails
        public static string GetCaller()
        {
            // Unity's isDebugBuild is true in the editor and in development builds, so release
            // players get "unavailable" without paying for a stack trace.
            if (UnityEngine.Debug.isDebugBuild)
            {
                // Passing true drops the first source-file frame found, so GetCaller's own
                // location is not reported as the caller.
                return (ParseCaller(System.Environment.StackTrace, true));
            }

            return "unavailable"; //no callstack in release mode, too slow i say
        }

        //this is another overload that accepts a different callstack, such as an exception callstack
        public static string ParseCaller(string callstack, bool bIgnoreFirst)
        {
            string ret = "unavailable";

            // dont output to release build because it slows down too much
            if (UnityEngine.Debug.isDebugBuild)
            {
                //split callstack into lines
                string[] lines = callstack.Split(new string[] { "/", "\\", " at ", "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);

                //provide callstack
                if (lines.Length > 0)
                {
                    // Once lines exist the result starts empty, so a stack with no ".cs" tokens
                    // returns an empty string rather than "unavailable".
                    ret = string.Empty;

                    for (int k = 0; k < lines.Length; k++)
                    {
                        string l = lines[k];

                        //only print lines with .cs in them
                        if (l.Contains(".cs"))
                        {
                            if (bIgnoreFirst) //only ignore first call, we use this when we call a function from another place in the engine
                            {
                                bIgnoreFirst = false;
                            }
                            else
                            {
                                // Each kept frame is wrapped as "(File.cs:42) " and appended in
                                // stack order, innermost call first.
                                ret = ret + "(" + l + ") ";
                            }
                        }
                    }
                }
            }

            return (ret);
        }

        //converts boj.blah.whatever to integers for comparison
        public static int VersionStringToInt(string version)
        {
            int number = 0;

            DebugAssert(!string.IsNullOrEmpty(version), "Bad version provided: " + version);

            //fix version (ie if there are only 1 or 2 decimals)
            version = FixVersion(version);

            string[] versionStringParts = version.Split('.');

            try
            {
                //standard "Major.Minor.Maintenance" layout
                number += (int.Parse(versionStringParts[0]) * 1000000);
                number += (int.Parse(versionStringParts[1]) * 1000);
                number += (int.Parse(versionStringParts[2]) * 1);
            }
            catch(Exception)
            {
				DebugLogWarning("Error converting version string: " + version);
                // eat it, this should never normally happen and we can let it fly in release prod builds
            }

            return (number);

        }

        private static string FixVersion(string version)
        {
            //look for missing "boj.123" and change to "boj.123.0"
            string[] versionStringParts = version.Split('.');
            // Only one- or two-part strings are padded. Three or more parts pass through
            // unchanged.
            switch (versionStringParts.Count())
            {
                case 1:
                    version = version + ".0.0";
                    break;
                case 2:
                    version = version + ".0";
                    break;
                default:
                    break;
            }

            return (version);
        }
	}

	/// <summary>
	/// Settings are read as public fields. Fields not set in the constructor or an initializer keep
	/// their type defaults, such as null strings, zero numbers and false flags.
	/// </summary>
	public class EvbeNiaParams
	{
		public enum DistributionPortals
		{
			Amazon,
			Google,
			Nvidia,
			Apple
		}

		public enum BillingPortals
		{
			Amazon,
			Google,
			Apple,
			Fortumo,
		}
		
		///////////////////////////////////////
		/// DATA
		///
		public int MAX_AUDIO_SFX_CHANNELS = 6; //how many simultaneous sfx intances can play at the same time
		public int MAX_AUDIO_MUSIC_CHANNELS = 6; //how many simultaneous music intances can play at the same time
		public string GameVersion;
		public string ScenePreLoadName;
		public bool ShowSceneLoadingProgressIndicator;
		public bool UseMixpanel;
		public string MixPanelAppId;
		public bool MixpanelErrorReport = true;
		public bool UseAdColonyManager;
		public bool UseGameCircle;
        public bool ShowDebugOutput;
		public DistributionPortals DistributionPortal;
		public BillingPortals BillingPortal;
		public string GooglePlayPublicKey;
		public string W3iPublisherId;
		public int W3iPublisherAppId;
		public string W3iPublisherPackageName;
		public string W3iPublisherDisplayName;
		public int W3iAppId;
		public int W3iPubId;
        public string AppleUrl;
        public string GoogleUrl;
        public string AmazonUrl;
        public string FacebookAppId;
        public string AdColonyAppId;
        public bool DontSavePrefsOnExit;
        public bool UseLgSocialNetworking;
        public bool UseLgW3iPublisherManager;
        public bool UseLgEtcetera;
        public bool UseLgPurchaseManager;
        public bool UseLgParseManager;
        public string ParseAppId;
        public string ParseClientKey;
        public string ParseRestApiKey;
        public string ParseMasterKey;
        public string ParseFacebookId;
        public string ServerMessageURL;
        public string PulseplayAppId;
        public int MinMemoryRequired;
        public string persistentFsmName;
        public string runtimeVarsName;
        public string[] runtimeVarsVersionArray;
        public string[] runtimeVarsIgnoreBranches;
        public string buildDate;
        public float NET_HTTP_TIMEOUT;

		public EvbeNiaParams()
		{
			persistentFsmName = String.Empty;
			runtimeVarsName = String.Empty;
			// The default version list holds just "1.0", and the ignore list starts empty rather
			// than null.
			runtimeVarsVersionArray = new string[]{"1.0"};
			runtimeVarsIgnoreBranches = new string[]{};
			buildDate = String.Empty;
			ShowSceneLoadingProgressIndicator = true;
			UseMixpanel = true;
			ServerMessageURL = String.Empty;
			PulseplayAppId = String.Empty;
			// The constructor sets defaults, so any values assigned after construction replace
			// them.
			NET_HTTP_TIMEOUT = 18.0f;
			ShowDebugOutput = true;
        }
    }
}
