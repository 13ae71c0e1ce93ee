// Test helper: what a scene holds when it loads, since scenes are not written. An "iGUI Root" with the elements
// on the given paths ("a/b" puts b in a; the name's prefix picks the kind: pnl_ panel, lbl_ label, img_ image,
// chk_ checkbox group, btn_/SW button, else container; panels, popups and outer ctn_ containers start hidden),
// the scene's other objects, and the LgSceneFsmStarter of its FSM.
using System;
using System.Collections.Generic;
using System.Linq;
using iGUI;
using UnityEngine;

public static class Scenes
{
	public static void Define(string scene, string fsm, IEnumerable<string> paths, Action objects, Dictionary<string, iGUIElement> ui)
	{
		PlayerLoop.SceneContents[scene] = () =>
		{
			Dictionary<string, Transform> made = new Dictionary<string, Transform> { { "", new GameObject("iGUI Root").AddComponent<iGUIRoot>().transform } };
			foreach (string[] names in paths.Select(p => p.Split('/')))
			{
				for (int i = 1; i <= names.Length; i++)
				{
					string path = string.Join("/", names, 0, i), name = names[i - 1];
					if (made.ContainsKey(path)) continue;
					GameObject go = new GameObject(name);
					go.transform.parent = made[string.Join("/", names, 0, i - 1)];
					made[path] = go.transform;
					ui[path] = (iGUIElement)go.AddComponent(name.StartsWith("pnl_") ? typeof(iGUIPanel) : name.StartsWith("lbl_") ? typeof(iGUILabel)
						: name.StartsWith("img_") || name == "GiftImage" ? typeof(iGUIImage) : name.StartsWith("chk_") ? typeof(iGUICheckboxGroup)
						: name.StartsWith("btn_") || name.StartsWith("SW") ? typeof(iGUIButton) : typeof(iGUIContainer));
					ui[path].enabled = !name.StartsWith("pnl_") && !name.EndsWith("Popup") && !(i == 1 && name.StartsWith("ctn_"));
				}
			}
			if (objects != null) objects();
			new GameObject(fsm).AddComponent<LgSceneFsmStarter>().FsmName = fsm;
		};
	}
}
