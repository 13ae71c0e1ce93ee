// Stand-in for iGUI, the GUI library the game's scenes are built with (namespace iGUI). It draws nothing:
// elements are MonoBehaviours in the transform tree, with names, rectangles, labels, enabled state and the
// callbacks the game hooks; a test fires those callbacks as a player's tap would (Tap, SetValue).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace iGUI
{
	public delegate void iGUIEventCallback(iGUIElement caller);

	public class iGUIElement : MonoBehaviour
	{
		/// <summary>Position and size in the container: a value between 0 and 1 is a share of the container, a
		/// larger one is pixels.</summary>
		public Rect positionAndSize = new Rect(0, 0, 1, 1);
		public Rect rect;
		public GUIContent label = new GUIContent(string.Empty);
		public GUIStyle style = new GUIStyle();
		public object userData;
		public float opacity = 1f;
		public Color color = Color.white;
		public Vector2 scale = Vector2.one;
		public int order;
		public bool ignoreClicks;

		public iGUIEventCallback mouseOverCallback;
		public iGUIEventCallback mouseOutCallback;

		/// <summary>Styles named in the skin; an unknown name gives a fresh style with that name.</summary>
		static readonly Dictionary<string, GUIStyle> skinStyles = new Dictionary<string, GUIStyle>();

		protected virtual void Awake()
		{
			onCreate();
		}

		/// <summary>A clone gets its own label, as Instantiate copies serialized fields, and no callbacks, which
		/// are not serialized.</summary>
		internal override void OnCloned(Component original)
		{
			base.OnCloned(original);
			label = new GUIContent(label.text, label.image) { tooltip = label.tooltip };
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(this, null);
		}

		public virtual void onCreate()
		{
		}

		public virtual void refreshStyle()
		{
		}

		public static GUIStyle getCopyStyle(string styleName)
		{
			GUIStyle found;
			if (!skinStyles.TryGetValue(styleName, out found))
			{
				found = new GUIStyle { name = styleName };
				skinStyles[styleName] = found;
			}
			return new GUIStyle(found);
		}

		public static GUIStyle getCopyStyle(string styleName, string fallbackStyleName)
		{
			return getCopyStyle(skinStyles.ContainsKey(styleName) || !skinStyles.ContainsKey(fallbackStyleName) ? styleName : fallbackStyleName);
		}

		public iGUIContainer container
		{
			get { return transform.parent != null ? transform.parent.GetComponent<iGUIContainer>() : null; }
		}

		/// <summary>The element's direct child elements, in order.</summary>
		public iGUIElement[] allItems
		{
			get
			{
				List<iGUIElement> list = new List<iGUIElement>();
				for (int i = 0; i < transform.childCount; i++)
				{
					iGUIElement e = transform.GetChild(i).GetComponent<iGUIElement>();
					if (e != null) list.Add(e);
				}
				return list.ToArray();
			}
		}

		public void setEnabled(bool value)
		{
			enabled = value;
		}

		public void setColor(Color value)
		{
			color = value;
		}

		public void setOpacity(float value)
		{
			opacity = value;
		}

		public void setScale(float value)
		{
			scale = new Vector2(value, value);
		}

		public void setScale(Vector2 value)
		{
			scale = value;
		}

		/// <summary>Moves the element to the end position; nothing is animated, so it is there at once.</summary>
		public void positionTo(Vector2 start, Vector2 end, float seconds)
		{
			setPosition(end);
		}

		public void setOrder(int value)
		{
			order = value;
			Transform parent = transform.parent;
			if (parent == null) return;
			parent.children.Remove(transform);
			parent.children.Insert(Math.Max(0, Math.Min(value, parent.children.Count)), transform);
		}

		public void setX(float x) { positionAndSize.x = x; refreshRect(); }
		public void setY(float y) { positionAndSize.y = y; refreshRect(); }
		public void setWidth(float w) { positionAndSize.width = w; refreshRect(); }
		public void setHeight(float h) { positionAndSize.height = h; refreshRect(); }
		public void setPosition(Vector2 p) { positionAndSize.x = p.x; positionAndSize.y = p.y; refreshRect(); }
		public void setPositionAndSize(Rect r) { positionAndSize = r; refreshRect(); }

		/// <summary>The element's rectangle on the screen, in pixels from the top left.</summary>
		public Rect getAbsoluteRect()
		{
			iGUIElement parent = transform.parent != null ? transform.parent.GetComponent<iGUIElement>() : null;
			Rect outer = parent != null ? parent.getAbsoluteRect() : new Rect(0, 0, Screen.width, Screen.height);
			Rect p = positionAndSize;
			float w = p.width <= 1f ? p.width * outer.width : p.width;
			float h = p.height <= 1f ? p.height * outer.height : p.height;
			float x = p.x <= 1f && p.x >= -1f ? p.x * (outer.width - w) : p.x;
			float y = p.y <= 1f && p.y >= -1f ? p.y * (outer.height - h) : p.y;
			return new Rect(outer.x + x, outer.y + y, w * scale.x, h * scale.y);
		}

		public virtual void refreshRect()
		{
			rect = getAbsoluteRect();
			foreach (iGUIElement child in allItems) child.refreshRect();
		}

		public void refresh()
		{
			refreshRect();
			refreshStyle();
		}
	}

	public class iGUIRoot : iGUIContainer
	{
		public static iGUIRoot instance;
		public float _buttonClickableAreaTolerance;
		public float dpiScale = 1f;

		protected override void Awake()
		{
			instance = this;
			base.Awake();
		}

		void OnDestroy()
		{
			if (ReferenceEquals(instance, this)) instance = null;
		}

		public static void setAllRootDpiScale(float value)
		{
			foreach (iGUIRoot root in (iGUIRoot[])UnityEngine.Object.FindObjectsOfType(typeof(iGUIRoot)))
			{
				root.dpiScale = value;
			}
		}
	}

	public class iGUIContainer : iGUIElement
	{
		/// <summary>The elements directly inside the container.</summary>
		public iGUIElement[] items { get { return allItems; } }

		public int itemCount { get { return allItems.Length; } }

		/// <summary>Adds a new element of the type as the container's child at the given order.</summary>
		public T addElement<T>(int order, string elementName) where T : iGUIElement
		{
			GameObject go = new GameObject(elementName);
			go.transform.parent = transform;
			T element = go.AddComponent<T>();
			element.setOrder(order);
			return element;
		}

		public T addElement<T>(string elementName) where T : iGUIElement
		{
			return addElement<T>(itemCount, elementName);
		}

		/// <summary>A smart object is a ready-made group of elements; its art is missing, so it arrives as an
		/// empty panel named after it.</summary>
		public iGUIElement addSmartObject(string smartObjectName)
		{
			return addElement<iGUIPanel>(itemCount, smartObjectName);
		}

		public void removeElement(iGUIElement element)
		{
			if (element != null)
			{
				element.transform.parent = null;
				UnityEngine.Object.Destroy(element.gameObject);
			}
		}

		public void removeAll()
		{
			foreach (iGUIElement e in allItems) removeElement(e);
		}
	}

	public class iGUIPanel : iGUIContainer { }

	public class iGUIWindow : iGUIContainer { }

	public class iGUIListBox : iGUIContainer
	{
		public Vector2 scrollPosition;
	}

	public class iGUIScrollView : iGUIContainer
	{
		public Vector2 scrollPosition;
		public float areaWidth = 1f;
		public float areaHeight = 1f;
		public bool ignoreDisabledElements;
		public bool hideScrollBars;
		public bool alwaysShowHorizontalScrollbar;

		/// <summary>Scrolls to the position; nothing is animated, so it is there at once.</summary>
		public void scrollTo(Vector2 position, float seconds) { scrollPosition = position; }

		public void setHorizontalScrollPosition(float x) { scrollPosition.x = x; }
		public void setVerticalScrollPosition(float y) { scrollPosition.y = y; }
	}

	public class iGUICustomContainer : iGUIContainer
	{
		protected virtual void beforeInitItems() { }
		protected virtual void afterInitItems() { }
		protected virtual void beforeDrawItems() { }
		protected virtual void afterDrawItems() { }
	}

	public class iGUISlidePanel : iGUIContainer
	{
		public GUIStyle seperatorStyle = new GUIStyle();
		public GUIStyle selectedStyle = new GUIStyle();
		public GUIStyle nonSelectedStyle = new GUIStyle();
	}

	public class iGUITabPanel : iGUIContainer
	{
		public GUIStyle tabLeft = new GUIStyle();
		public GUIStyle tabCenter = new GUIStyle();
		public GUIStyle tabRight = new GUIStyle();
		public int activePanel;
		public iGUIEventCallback tabChangeCallback;

		/// <summary>Selects a tab as the player's tap on it would.</summary>
		public void SelectTab(int index)
		{
			activePanel = index;
			if (tabChangeCallback != null) tabChangeCallback(this);
		}
	}

	public class iGUIButton : iGUIElement
	{
		public static float maxPositionDiffSqr = 100f;
		public Texture image;

		public iGUIEventCallback clickCallback;
		public iGUIEventCallback clickDownCallback;
		public iGUIEventCallback clickUpCallback;
		public iGUIEventCallback doubleClickCallback;

		/// <summary>A player's tap on an enabled, shown button: down, up, click.</summary>
		public void Tap()
		{
			if (!isActiveAndEnabled) return;
			if (clickDownCallback != null) clickDownCallback(this);
			if (clickUpCallback != null) clickUpCallback(this);
			if (clickCallback != null) clickCallback(this);
		}
	}

	public class iGUIImage : iGUIElement
	{
		public Texture image;
		public ScaleMode scaleMode;
		/// <summary>The image's named texture animations (a test adds them as the scene would).</summary>
		public List<iGUITextureAnimation> textureAnimations = new List<iGUITextureAnimation>();

		/// <summary>The texture animation of that name, or null.</summary>
		public iGUITextureAnimation getTextureAnimation(string name) { return textureAnimations.Find(a => a.name == name); }

		public iGUIEventCallback clickCallback;
		public iGUIEventCallback doubleClickCallback;

		/// <summary>A player's tap on an enabled, shown image that takes clicks.</summary>
		public void Tap()
		{
			if (!isActiveAndEnabled || ignoreClicks) return;
			if (clickCallback != null) clickCallback(this);
		}
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class iGUILabel : iGUIElement { }

	public class iGUITextureAnimation : iGUIElement
	{
		public Texture[] frames = new Texture[0];
		public List<Texture> images = new List<Texture>();
		public float framesPerSecond = 10f;
		public bool playing;

		public void play() { playing = true; }
		public void stop() { playing = false; }
	}

	public class iGUIProgressBar : iGUIElement
	{
		public float value;
		public float min;
		public float max = 1f;
		public GUIStyle fillStyle = new GUIStyle();
		public GUIStyle emptyStyle = new GUIStyle();
	}

	/// <summary>Base of the controls that hold a value the player changes.</summary>
	public class iGUIValueElement<T> : iGUIElement
	{
		public T value;
		public iGUIEventCallback valueChangeCallback;

		/// <summary>The player sets a new value.</summary>
		public void SetValue(T newValue)
		{
			value = newValue;
			if (valueChangeCallback != null) valueChangeCallback(this);
		}
	}

	public class iGUISwitch : iGUIValueElement<bool>
	{
		public GUIStyle onOffStyle = new GUIStyle();
		public GUIStyle thumbStyle = new GUIStyle();
		public GUIStyle labelStyle = new GUIStyle();
	}

	public class iGUICheckboxGroup : iGUIElement
	{
		public bool[] values = new bool[1];
		public iGUIEventCallback valueChangeCallback;

		/// <summary>The player taps one checkbox of the group: it flips.</summary>
		public void Toggle(int index)
		{
			values[index] = !values[index];
			if (valueChangeCallback != null) valueChangeCallback(this);
		}
	}

	public class iGUIDropDownList : iGUIValueElement<int>
	{
		public string[] options = new string[0];
	}

	public class iGUIFloatHorizontalSlider : iGUIValueElement<float> { }
	public class iGUIFloatVerticalSlider : iGUIValueElement<float> { }
	public class iGUIIntHorizontalSlider : iGUIValueElement<int> { }
	public class iGUIIntVerticalSlider : iGUIValueElement<int> { }

	/// <summary>Base of the text inputs: focus, blur and, for the one-line ones, enter.</summary>
	public class iGUITextInput : iGUIValueElement<string>
	{
		public GUIStyle labelStyle = new GUIStyle();
		public iGUIEventCallback focusCallback;
		public iGUIEventCallback blurCallback;
		public iGUIEventCallback enterKeyCallback;

		/// <summary>The player types a text into the field and presses enter.</summary>
		public void Type(string text)
		{
			if (focusCallback != null) focusCallback(this);
			SetValue(text);
			if (enterKeyCallback != null) enterKeyCallback(this);
			if (blurCallback != null) blurCallback(this);
		}
	}

	public class iGUITextfield : iGUITextInput { }
	public class iGUITextarea : iGUITextInput { }
	public class iGUIPasswordField : iGUITextInput { }
	public class iGUINumberField : iGUITextInput { }
}
