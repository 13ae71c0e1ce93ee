using System.Collections;

/// <summary>
/// One Parse object of a ParseClass. Calls that fetch it return at once and fill it when the reply
/// arrives, so callers poll isDone.
/// </summary>
public class ParseInstance
{
  public ParseClass parseClass;
  public string error;
  public Hashtable json;
  public string uri;
  /// <summary>
  /// These defaults mean nothing is pending, as for ParseInstanceCollection.
  /// </summary>
  public bool isDone = true;
  public int code = -1;

  public ParseInstance(ParseClass parseClass)
  {
    this.parseClass = parseClass;
  }

  /// <summary>
  /// The value of one field, or the type's default when the field is missing.
  /// </summary>
  public T Get<T>(string key)
  {
    if (json == null || !json.ContainsKey(key))
    {
      return default(T);
    }
    return (T)json[key];
  }

  /// <summary>
  /// Saves this object to its class: a PUT of its fields to "root/objectId".
  /// </summary>
  public void Update()
  {
    ParseRequest req = UniParse.Instance.Request("PUT", string.Format("{0}/{1}", parseClass.root, Get<string>("objectId")), json);
    req.Send(() =>
    {
      code = req.code;
    });
  }
}
