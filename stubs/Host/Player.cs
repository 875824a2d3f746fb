// Stand-in for the player's finger on the Unity player: taps, typing and a look at the screen, by the path of an object in the loaded scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
	public static class Player
	{
		/// <summary>The active object at "Root/child/…" in the loaded scenes, or null; a step "name[n]" is the n-th child of that name (from 1), "name" the first.</summary>
		public static GameObject Find(string path)
		{
			string[] steps = path.Split('/');
			foreach (var t in Object.FindObjectsOfType<Transform>())
			{
				if (t.parent != null || t.name != steps[0]) continue;
				var found = t;
				for (int i = 1; i < steps.Length && found != null; i++)
				{
					var m = Regex.Match(steps[i], @"^(.*)\[(\d+)\]$");
					string name = m.Success ? m.Groups[1].Value : steps[i];
					found = Enumerable.Range(0, found.childCount).Select(found.GetChild).Where(c => c.name == name).Skip(m.Success ? int.Parse(m.Groups[2].Value) - 1 : 0).FirstOrDefault();
				}
				if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
			}
			return null;
		}

		/// <summary>A click as the event system delivers it: pointer down and up, then the click, each to the first object from the target upwards that handles it.</summary>
		public static bool Tap(string path)
		{
			var go = Find(path);
			if (go == null) return false;
			// The finger is also the pointer that Input reports: pressed and released, as the next frame sees it.
			Input.SetMouseButton(0, true);
			Input.SetMouseButton(0, false);
			var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerEnter = go };
			ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown((PointerEventData)d));
			ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp((PointerEventData)d));
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
			return true;
		}

		/// <summary>A drag as the event system delivers it: it begins on the first object from the target upwards that handles it, moves to the screen point (x, y) and ends there.</summary>
		public static bool Drag(string path, float x, float y)
		{
			var go = Find(path);
			var handler = go == null ? null : ExecuteEvents.GetEventHandler<IBeginDragHandler>(go);
			if (handler == null) return false;
			var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = go.transform.position, pointerEnter = go };
			ExecuteEvents.Execute(handler, data, ExecuteEvents.beginDragHandler);
			data.position = new Vector2(x, y);
			ExecuteEvents.Execute(handler, data, ExecuteEvents.dragHandler);
			ExecuteEvents.Execute(handler, data, ExecuteEvents.endDragHandler);
			return true;
		}

		/// <summary>Text entered into the input field at the path.</summary>
		public static bool Type(string path, string text)
		{
			var go = Find(path);
			var field = go == null ? null : go.GetComponent<InputField>();
			if (field == null) return false;
			field.text = text;
			return true;
		}

		/// <summary>What is on the screen: the loaded scenes, each active text with its path, each button and input field that takes a tap.</summary>
		public static IEnumerable<string> Show()
		{
			yield return "scenes: " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
			foreach (var c in Object.FindObjectsOfType<Component>())
			{
				var text = c as Text;
				var selectable = c as Selectable;
				if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) yield return "text   " + PathOf(c.transform) + ": " + Regex.Replace(text.text, "\r\n|\r|\n", " / ");
				else if (selectable != null && (c is Button || c is Toggle || c is InputField) && selectable.IsActive() && selectable.IsInteractable())
					yield return (c is InputField ? "input  " : c is Toggle ? "toggle " : "button ") + PathOf(c.transform);
				else if (c is Slider slider && slider.IsActive()) yield return "slider " + PathOf(c.transform) + ": " + slider.value;
			}
		}

		/// <summary>The path Find takes: a child after others of its name gets "[n]".</summary>
		static string PathOf(Transform t)
		{
			if (t.parent == null) return t.name;
			int n = Enumerable.Range(0, t.GetSiblingIndex()).Count(i => t.parent.GetChild(i).name == t.name) + 1;
			return PathOf(t.parent) + "/" + t.name + (n > 1 ? "[" + n + "]" : "");
		}
	}
}
