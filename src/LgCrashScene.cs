/*
 * Fills in the error screen shown after a crash or a stop. Start keeps a single AudioListener
 * enabled. It then either shows LgCore.CrashException with its inner message and call stack and
 * wires the buttons, or shows StopMessage with every button disabled. The report text built for a
 * crash is kept in content, which ReportButton hands to an email composer.
 */
using System;
using EvbeNia;
using iGUI;
using EvbeNia.UI;
using UnityEngine;

public class LgCrashScene : MonoBehaviour
{
	public static string StopMessage = string.Empty;
	
	void Awake()
	{
		LgiGUIManager.GuiDynamicRes(Mathf.Sqrt(1408576f));
	}
	
	void Start()
	{
		// Prevent "Duplicate Audio Listener" errors by removing
		// all audio listeners but keeping the only one in
		// the first gui scene.
		object[] objects = GameObject.FindObjectsOfTypeAll(typeof(AudioListener));
		// The as-cast gives null if the returned array is not typed as AudioListener[], and the
		// listener pass is then skipped.
		AudioListener[] listeners = objects as AudioListener[];
		if (listeners != null)
		{
			for(int i = 0; i < listeners.Length; i++)
			{
				if (i == 0)
				{
					listeners[i].enabled = true;
					listeners[i].active = true;
				}
				else
				{
					listeners[i].enabled = false;
					listeners[i].active = false;
				}
			}
		}
		Exception ex = LgCore.CrashException;
		if (ex != null)
		{
			iGUIElement errorLabel = GameObject.Find("3-ErrorLabel").GetComponent<iGUIElement>();
			errorLabel.label.text = "ERROR: " + ex.Message;
			if (ex.InnerException != null && string.IsNullOrEmpty(ex.InnerException.Message) == false)
			{
				errorLabel.label.text += "[Inner] " + ex.InnerException.Message;
			}
			// The call stack is appended only when the message does not contain LgAssertion.
			if (ex.Message.Contains("LgAssertion") == false)
			{
				errorLabel.label.text += ", Caller: " + LgCore.CrashCallstack;
			}
			iGUIButton report = GameObject.Find("1-ReportButton").GetComponent<iGUIButton>();
			report.clickCallback = ReportButton;
			iGUIButton forums = GameObject.Find("2-ForumsButton").GetComponent<iGUIButton>();
			forums.clickCallback = ForumsButton;
			
			iGUIButton quit = GameObject.Find("3-QuitButton").GetComponent<iGUIButton>();
			// Mac app store gets no quit button
			if (LgCore.IsiPlatform() == false)
			{
				quit.enabled = true;
				quit.clickCallback = QuitButton;
			}
			else
			{
				quit.enabled = false;
			}
			
			string contactInfo = "Exception Crash<br/>";
			contactInfo += "Exception Message: " + LgCore.CrashException.Message + "<br/>";
			if (LgCore.CrashException.InnerException != null && LgCore.CrashException.InnerException.Message != null)
			{
				contactInfo += "Inner Exception Message: " + LgCore.CrashException.InnerException.Message + "<br/>";
			}

			// content stays empty when the screen is reached through StopMessage, where the report
			// button is disabled.
			content = LgCore.onlyInstance.GetEmailBody(contactInfo);
		}
		else if(string.IsNullOrEmpty(StopMessage) == false)
		{
			iGUIElement errorLabel = GameObject.Find("3-ErrorLabel").GetComponent<iGUIElement>();
			errorLabel.label.text = StopMessage;
			
			iGUIButton report = GameObject.Find("1-ReportButton").GetComponent<iGUIButton>();
			iGUIButton forums = GameObject.Find("2-ForumsButton").GetComponent<iGUIButton>();
			iGUIButton quit = GameObject.Find("3-QuitButton").GetComponent<iGUIButton>();
			report.enabled = false;
			forums.enabled = false;
			quit.enabled = false;
		}
		
		// Android - kill the loading indicator if it's still active
		if (LgEtceteraWrapper.IsInit)
		{
			// Only runs when the wrapper reports it is initialised. Each call asks for the loading
			// indicator to be hidden.
			for (int n = 0 ; n < 10 ; ++n) 
			{
				LgEtceteraWrapper.GetApi ().ShowLoadingProgress (false);
			}
		}
	}
	
	string content = string.Empty;
	private void ReportButton(iGUIElement elt)
    {
		// Sends the crash text gathered in Start and also writes it to the Unity log.
		EtceteraAndroidBinding.showEmailComposer("bugs@studio.example", "CRASH REPORT: (" + LgCore.EngineParams.persistentFsmName + ")", content, true);
		Debug.Log(content);
	}

	private void QuitButton(iGUIElement elt)
	{
		EvbeNia.LgCore.Quit();
	}
	
	private void ForumsButton(iGUIElement elt)
	{
		EvbeNia.LgCore.OpenUrl("http://support.studio.example/");
	}
}
