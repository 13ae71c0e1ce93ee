using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using iGUI;
using HTTP;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.LGJSONNODES;



/// <summary>
/// Wrapper for a REST path such as "/users". Each call returns an object at once and fills it when
/// the reply arrives, so callers poll isDone.
/// </summary>
public class ParseClass
{
  public string root;

  public ParseClass(string root)
  {
    this.root = root;
  }
  /**//**//**//**//**//**//**//**//**//**//**//**//**//*

    Standard parse classes

  */
  public static ParseClass users = new ParseClass("/users");
  /// <summary>
  /// Instances with root "/files" cannot use className, which needs three path segments.
  /// </summary>
  public static ParseClass files = new ParseClass("/files");

  /**//**//**//**//**//**//**//**//**//**//**//**//**//*

    Authenticate

    Logs a user into your app. You then receive a sessionId which can be used throughout the application.

    The sessionId is automatically added as a header on all requests.

  */

  public static ParseInstance Authenticate(string username, string password, ParseClass parseClass = null)
  {
    // When no class is given, the users class is used.
    if (parseClass == null)
    {
      parseClass = ParseClass.users;
    }

    ParseInstance instance = new ParseInstance(parseClass);
    // isDone stays false until the reply callback has set code, json and error.
    instance.isDone = false;

    // Each value is encoded separately and the name=value pairs are joined by "&".
    string query = "username=" + URL.Encode(username) + "&" + "password=" + URL.Encode(password);

    ParseRequest req = UniParse.Instance.Request("GET", "/login?" + query);

    req.Send(() =>
    {
      instance.code = req.code;

      try
      {
        instance.json = (Hashtable)JSON.JsonDecode(req.response);

        if (instance.json.ContainsKey("error"))
        {
          // Parse Error

          instance.error = (string)instance.json["error"];
        }
        else
        {
          // Store SessionId, sent automatically as a header

          UniParse.Instance.sessionToken = instance.Get<string>("sessionToken");
        }
      }
      catch (Exception ex)
      {
        // Json-parse Error

        instance.error = ex.ToString();
      }

      if (instance.error != null)
      {
        Debug.LogWarning(instance.error);
      }

      // Set last, so a poller never sees isDone true while fields are still being filled.
      instance.isDone = true;
    });

    // Return a JS-like type

    return instance;
  }

  /**//**//**//**//**//**//**//**//**//**//**//**//**//*

    AuthenticateFacebook

    Logs a facebook user into your app. You then receive a sessionId which can be used throughout the application.

    The sessionId is automatically added as a header on all requests.

  */
  public static ParseInstance AuthenticateFacebook(string id, string access_token, string expiration_date, string className = "/users")
  {
    // The returned instance is always bound to the users class, whatever className the POST goes
    // to.
    ParseInstance instance = new ParseInstance(ParseClass.users);
    instance.isDone = false;
    Hashtable facebook = new Hashtable();
    facebook.Add("id", id);
    facebook.Add("access_token", access_token);
    facebook.Add("expiration_date", expiration_date);
    Hashtable authData = new Hashtable();
    authData.Add("facebook", facebook);
    Hashtable hashreq = new Hashtable();
    hashreq.Add("authData", authData);
    ParseRequest req = UniParse.Instance.Request("POST", className, hashreq);
    Debug.LogWarning("Json sending: facebook authData for id " + id);
    req.Send(() =>
    {
      instance.code = req.code;

      try
      {
        instance.json = (Hashtable)JSON.JsonDecode(req.response);
        Debug.Log("Json result: " + JSON.JsonEncode(instance.json));
        if (instance.json.ContainsKey("error"))
        {
          // Parse Error

          instance.error = (string)instance.json["error"];
        }
        else
        {
          // Store SessionId, sent automatically as a header

          UniParse.Instance.sessionToken = instance.Get<string>("sessionToken");
        }
      }
      catch (Exception ex)
      {
        // Json-parse Error

        instance.error = ex.ToString();
      }

      if (instance.error != null)
      {
        Debug.LogWarning(instance.error);
      }

      instance.isDone = true;
    });
    return instance;
  }

  public static ParseInstance AuthenticateFacebook(string json)
  {
    // Builds a finished instance from JSON already in hand, with no reply awaited. code stays 0,
    // and isDone is true before Update runs.
    ParseInstance instance = new ParseInstance(ParseClass.users);
    instance.isDone = false;

    ParseRequest req = UniParse.Instance.Request("POST", "/users");
    instance.code = 0;

    instance.json = (Hashtable)JSON.JsonDecode(json);

    Debug.Log("Json result: " + JSON.JsonEncode(instance.json));

    instance.isDone = true;
    instance.Update();
    return instance;
  }

  public string className
  {
    get
    {
      // "/users" maps to "_User". Any other root must split into exactly three parts. For example,
      // "/classes/Score" splits into "", "classes" and "Score" and returns "Score", while "/files"
      // throws.
      if (root == "/users")
      {
        return "_User";
      }
      string[] split = root.Split(new char[] { '/' });
      if (split.Length != 3)
      {
        throw new IndexOutOfRangeException("Invalid root");
      }
      return (split[2]);
    }
  }

  public ParseInstance New()
  {
    ParseInstance instance = new ParseInstance(this);

    return instance;
  }

  /**//**//**//**//**//**//**//**//**//**//**//**//**//*

    Get

    Fetch a specific object.

  */

  public ParseInstance Get(string objectId)
  {
    ParseInstance instance = new ParseInstance(this);
    instance.isDone = false;

    // objectId is placed into the path as given, with no URL encoding.
    ParseRequest req = UniParse.Instance.Request("GET", string.Format("{0}/{1}", root, objectId));

    req.Send(() =>
    {
      instance.code = req.code;
      instance.uri = req.uri;

      // Parsing this is easier than doing dynamic json-decoding per request.

      try
      {
        instance.json = (Hashtable)JSON.JsonDecode(req.response);

        if (instance.json.ContainsKey("error"))
        {
          // Parse Error

          instance.error = (string)instance.json["error"];
        }
      }
      catch (Exception ex)
      {
        // Json-parse Error

        instance.error = ex.ToString();
      }

      if (instance.error != null)
      {
        Debug.LogWarning(instance.error);
      }

      instance.isDone = true;
    });

    return instance;
  }

  /**//**//**//**//**//**//**//**//**//**//**//**//**//*

    List

    Fetches a list of objects matching a query.

  */

  public ParseInstanceCollection List()
  {
    // A null query requests the whole class.
    return List(null);
  }

  public ParseInstanceCollection List(string query)
  {
    ParseInstanceCollection instance = new ParseInstanceCollection(this);
    instance.isDone = false;

    // Each name and value in the query is encoded, and the query is appended after "?".
    ParseRequest req = UniParse.Instance.Request("GET", (query == null) ?

      string.Format("{0}", root) :
      string.Format("{0}?{1}", root, EncodeQuery(query))

    );

    req.Send(() =>
    {
      instance.code = req.code;
      instance.uri = req.uri;

      Hashtable json = null;

      // Parsing this is easier than doing dynamic json-decoding per request.

      try
      {
        json = (Hashtable)JSON.JsonDecode(req.response);
      }
      catch (Exception ex)
      {
        // Json-parse Error

        instance.error = ex.ToString();
      }

      // On an error reply or a failed decode, items stays null. Only a reply with a "results"
      // array of Hashtables fills it.
      if (json != null)
      {
        if (json.ContainsKey("error"))
        {
          // Parse Error

          instance.error = (string)json["error"];
        }
        else
        {
          // Temporary List for the items

          List<ParseInstance> items = new List<ParseInstance>();

          // Loop over HashTables

          foreach (object _item in ((ArrayList)json["results"]))
          {
            // Create ParseInstance

            var item = new ParseInstance(this);

            // Set JSONNode

            item.json = (Hashtable)_item;

            // Add to temporary list

            items.Add(item);
          }

          // Set items

          instance.items = items.ToArray();
        }
      }

      if (instance.error != null)
      {
        Debug.LogWarning(instance.error);
      }

      // Set last, so a poller never sees isDone true while items or error are still being filled.
      instance.isDone = true;
    });

    return instance;
  }

  private static string EncodeQuery(string query)
  {
    string[] pairs = query.Split('&');
    for (int i = 0; i < pairs.Length; i++)
    {
      int eq = pairs[i].IndexOf('=');
      pairs[i] = (eq < 0) ? URL.Encode(pairs[i]) :
        URL.Encode(pairs[i].Substring(0, eq)) + "=" + URL.Encode(pairs[i].Substring(eq + 1));
    }
    return string.Join("&", pairs);
  }
}

public class ParseInstanceCollection
{
  // Default values for this class

  public ParseClass parseClass;
  public string error;
  public ParseInstance[] items;
  public string uri;
  /// <summary>
  /// These defaults mean nothing is pending: isDone is true and code is -1 until a List call sets
  /// isDone to false.
  /// </summary>
  public bool isDone = true;
  public int code = -1;

  public ParseInstanceCollection(ParseClass parseClass)
  {
    this.parseClass = parseClass;
  }
}
