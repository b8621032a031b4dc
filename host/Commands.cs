// The host's typed commands, one a line; each answers in a few lines starting with the command's name.
// "frames N" runs N frames; every other command runs one frame after its work, so its effect takes
// place. The program and the tests drive the game through Run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using LORVINEX;
using UnityEngine;

namespace LorvinexHost
{
	public static class Commands
	{
		public const float FrameTime = 1f / 30f;

		public const string Help = "commands: frames N | tap | key NAME | click PATH | call PATH Method [arg] | show | prefs KEY... | quit";

		/// <summary>Runs one command line and returns its answer (without a trailing newline).</summary>
		public static string Run(string line)
		{
			List<string> words = Split(line);
			if (words.Count == 0)
			{
				return string.Empty;
			}
			string cmd = words[0];
			string answer;
			switch (cmd)
			{
				case "frames": return Frames(words);
				case "tap": answer = Tap(); break;
				case "key": answer = Key(words); break;
				case "click": answer = Click(line.Trim().Substring(5).Trim().Trim('"')); break;
				case "call": answer = Call(words); break;
				case "show": answer = Show(); break;
				case "prefs": answer = Prefs(words); break;
				case "quit": return "quit";
				default: return "error: unknown command '" + cmd + "'; " + Help;
			}
			Engine.Frame(FrameTime);
			return answer;
		}

		static string Frames(List<string> w)
		{
			int n;
			if (w.Count < 2 || !int.TryParse(w[1], out n) || n < 0)
			{
				return "frames: error: usage frames N";
			}
			int ran = 0;
			for (; ran < n && !Application.quitRequested; ran++)
			{
				Engine.Frame(FrameTime);
			}
			return "frames " + ran + " (frame " + Time.frameCount + ", " + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + " s)";
		}

		/// <summary>A touch on the left half of the screen, held for one frame, released on the next.</summary>
		static string Tap()
		{
			Input.SetTouches(new Vector2(Screen.width * 0.25f, Screen.height * 0.5f));
			Engine.Frame(FrameTime);
			Input.SetTouches();
			return "tap";
		}

		static string Key(List<string> w)
		{
			KeyCode key;
			if (w.Count < 2 || !Enum.TryParse(w[1], true, out key))
			{
				return "key: error: no KeyCode '" + (w.Count < 2 ? "" : w[1]) + "'";
			}
			Input.SetKey(key, true);
			Engine.Frame(FrameTime);
			Input.SetKey(key, false);
			return "key " + key;
		}

		/// <summary>Clicks the NGUI button at path (the rest of the line, spaces allowed).</summary>
		static string Click(string path)
		{
			if (path.Length == 0)
			{
				return "click: error: usage click PATH";
			}
			GameObject go = FindPath(path);
			UIButton b = go != null ? go.GetComponent<UIButton>() : null;
			if (go == null || !go.activeInHierarchy)
			{
				return "click: error: no active object at " + path;
			}
			if (b == null)
			{
				return "click: error: no button at " + path;
			}
			if (!b.isEnabled)
			{
				return "click: error: button disabled at " + path;
			}
			UIButton.current = b;
			try
			{
				EventDelegate.Execute(b.onClick);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				return "click " + path + ": exception " + e.GetType().Name + ": " + e.Message;
			}
			finally
			{
				UIButton.current = null;
			}
			return "click " + path;
		}

		/// <summary>
		/// SendMessage to the object at PATH. PATH may hold spaces: it is the words before the method
		/// (and the optional argument) that name an object.
		/// </summary>
		static string Call(List<string> w)
		{
			if (w.Count < 3)
			{
				return "call: error: usage call PATH Method [arg]";
			}
			GameObject go = null;
			string path = null, method = null, arg = null;
			for (int m = Math.Max(2, w.Count - 2); m < w.Count && go == null; m++)
			{
				path = string.Join(" ", w.GetRange(1, m - 1));
				method = w[m];
				arg = m + 1 < w.Count ? w[m + 1] : null;
				go = FindPath(path);
			}
			if (go == null || !go.activeInHierarchy)
			{
				return "call: error: no active object at " + string.Join(" ", w.GetRange(1, w.Count - 2));
			}
			List<MethodInfo> methods = MethodsNamed(go, method);
			if (methods.Count == 0)
			{
				return "call: error: nothing at " + path + " has " + method;
			}
			if (arg != null)
			{
				go.SendMessage(method, ArgFor(methods, arg));
			}
			else
			{
				go.SendMessage(method);
			}
			return "call " + path + " " + method + (arg != null ? " " + arg : "");
		}

		/// <summary>The methods of this name (any access, inherited ones included) of the object's behaviours.</summary>
		static List<MethodInfo> MethodsNamed(GameObject go, string name)
		{
			List<MethodInfo> found = new List<MethodInfo>();
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				for (Type t = b.GetType(); t != null; t = t.BaseType)
				{
					found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
				}
			}
			return found;
		}

		/// <summary>The argument as the type of the receiving method's one parameter (e.g. a phone number as a string).</summary>
		static object ArgFor(List<MethodInfo> methods, string s)
		{
			MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m != null)
			{
				Type p = m.GetParameters()[0].ParameterType;
				try
				{
					return p.IsEnum ? Enum.Parse(p, s, true) : p == typeof(object) ? ParseArg(s) : Convert.ChangeType(s, p, CultureInfo.InvariantCulture);
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
				{
					return ParseArg(s); // the engine then reports the mismatch
				}
			}
			return ParseArg(s);
		}

		static object ParseArg(string s)
		{
			int i;
			float f;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				return i;
			}
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				return f;
			}
			return s;
		}

		/// <summary>
		/// "show focus NAME", then per active screen under UI Root "show NAME: Label="text" ... Bar=0.50" and
		/// "show NAME buttons: path ..." (paths relative to the screen; "(off)" marks a disabled button).
		/// </summary>
		static string Show()
		{
			StringBuilder sb = new StringBuilder();
			UIMgr uimgr = GameMgr.Instance != null ? GameMgr.Instance.GetUIMgr() : null;
			UIBase focus = uimgr != null ? uimgr.GetFocusUI() : null;
			sb.Append("show focus " + (focus != null ? focus.name : "none"));
			if (GameObject.Find("HeroSpriteCamera") != null)
			{
				sb.Append("\nshow HeroSpriteCamera on"); // the character store's hero view
			}

			GameObject root = GameObject.Find("UI Root");
			if (root == null)
			{
				return sb.ToString();
			}
			foreach (Transform t in root.transform)
			{
				if (!t.gameObject.activeInHierarchy || t.GetComponent<UIBase>() == null)
				{
					continue;
				}
				sb.Append("\nshow " + t.name + ":");
				foreach (UILabel l in t.GetComponentsInChildren<UILabel>())
				{
					if (!string.IsNullOrEmpty(l.text))
					{
						sb.Append(" " + l.name + "=\"" + l.text + "\"");
					}
				}
				foreach (UIProgressBar bar in t.GetComponentsInChildren<UIProgressBar>())
				{
					if (OffScreen(bar.transform))
					{
						continue; // parked out of the UI camera's view (the vehicle timer off the sky plane)
					}
					sb.Append(" " + bar.name + "=" + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
				}
				List<string> buttons = new List<string>();
				foreach (UIButton b in t.GetComponentsInChildren<UIButton>())
				{
					buttons.Add(RelativePath(t, b.transform) + (b.isEnabled ? "" : "(off)"));
				}
				if (buttons.Count > 0)
				{
					sb.Append("\nshow " + t.name + " buttons: " + string.Join(" ", buttons));
				}
			}
			return sb.ToString();
		}

		static bool OffScreen(Transform t)
		{
			Camera cam = UICamera.mainCamera;
			if (cam == null)
			{
				return false;
			}
			Vector3 d = t.position - cam.transform.position;
			return Math.Abs(d.y) > cam.orthographicSize || Math.Abs(d.x) > cam.orthographicSize * Screen.width / Screen.height;
		}

		/// <summary>"prefs KEY=value" per key: the int, float or string set under it, or (unset).</summary>
		static string Prefs(List<string> w)
		{
			UserDataMgr udm = GameMgr.GetUDM();
			if (udm == null)
			{
				return "prefs: error: no user data";
			}
			if (w.Count < 2)
			{
				return "prefs: error: usage prefs KEY...";
			}
			List<string> lines = new List<string>();
			foreach (string key in w.Skip(1))
			{
				string value;
				if (!udm.HasKey(key))
				{
					value = "(unset)";
				}
				else if (udm.GetString(key, null) != null)
				{
					value = "\"" + udm.GetString(key, null) + "\"";
				}
				else
				{
					int i = udm.GetInt(key, 0);
					float f = udm.GetFloat(key, 0f);
					value = f == i ? i.ToString(CultureInfo.InvariantCulture) : f.ToString(CultureInfo.InvariantCulture);
				}
				lines.Add("prefs " + key + "=" + value);
			}
			return string.Join("\n", lines);
		}

		/// <summary>
		/// The object at "root/child/..." (the root found among active objects, then children by name,
		/// inactive ones included). "name[2]" picks the third child of that name, e.g. among cloned city
		/// buttons.
		/// </summary>
		public static GameObject FindPath(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			GameObject go = GameObject.Find(parts[0]);
			for (int p = 1; go != null && p < parts.Length; p++)
			{
				string name = parts[p];
				int index = 0;
				int open = name.LastIndexOf('[');
				if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out index))
				{
					name = name.Substring(0, open);
				}
				GameObject next = null;
				foreach (Transform t in go.transform)
				{
					if (t.name == name && index-- == 0)
					{
						next = t.gameObject;
						break;
					}
				}
				go = next;
			}
			return go;
		}

		static string RelativePath(Transform root, Transform t)
		{
			List<string> names = new List<string>();
			for (; t != null && t != root; t = t.parent)
			{
				int same = 0;
				if (t.parent != null)
				{
					foreach (Transform s in t.parent)
					{
						if (s == t)
						{
							break;
						}
						if (s.name == t.name)
						{
							same++;
						}
					}
				}
				names.Insert(0, same > 0 ? t.name + "[" + same + "]" : t.name);
			}
			return string.Join("/", names);
		}

		/// <summary>
		/// Words split on spaces; a "double-quoted part" is one word (paths such as "UI Root/..."); a backslash
		/// takes the next character as it is (\" for a quote in a JSON argument).
		/// </summary>
		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false, any = false, escaped = false;
			foreach (char c in line ?? string.Empty)
			{
				if (escaped)
				{
					cur.Append(c);
					any = true;
					escaped = false;
				}
				else if (c == '\\')
				{
					escaped = true;
				}
				else if (c == '"')
				{
					quoted = !quoted;
					any = true;
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (any)
					{
						words.Add(cur.ToString());
					}
					cur.Clear();
					any = false;
				}
				else
				{
					cur.Append(c);
					any = true;
				}
			}
			if (any)
			{
				words.Add(cur.ToString());
			}
			return words;
		}
	}
}
