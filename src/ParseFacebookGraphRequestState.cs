using System;
using UnityEngine;

/// <summary>
/// State of the editor Parse FSM: asks Facebook's Graph API for one path (e.g. "me") with the
/// signed-in user's token, then hands the outcome and the reply's text (the error text on failure)
/// to its callback, which picks the next state.
/// </summary>
public class ParseFacebookGraphRequestState : LgParseEditorFsm.ParseApiState
{
  private string graphPath;
  private Action<bool, string> resultCallback;
  private WWW wwwRequest;

  public ParseFacebookGraphRequestState(LgParseEditorFsm parent, string graphPath, Action<bool, string> callback)
    : base(parent)
  {
    this.graphPath = graphPath;
    resultCallback = callback;
  }

  public override bool IsBusy()
  {
    // Part of the login: busy until the callback leaves this state.
    return true;
  }

  public override void EnterState()
  {
    base.EnterState();
    wwwRequest = new WWW("https://graph.facebook.com/" + graphPath + "?access_token=" + mainFsm.fbToken);
  }

  public override void DoUpdate()
  {
    if (wwwRequest.isDone && resultCallback != null)
    {
      Action<bool, string> callback = resultCallback;
      // Cleared first, so the reply is handed over only once.
      resultCallback = null;
      if (!string.IsNullOrEmpty(wwwRequest.error))
      {
        callback(false, wwwRequest.error);
      }
      else
      {
        callback(true, wwwRequest.text);
      }
    }
  }
}
