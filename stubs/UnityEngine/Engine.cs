// A plain stand-in for the Unity engine: the frame loop that Unity runs, its clock, the input the
// host sets, and the log.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<Object> Destroyed = new List<Object>();

		// Starts an empty scene.
		public static void NewScene()
		{
			Objects.Clear();
		}

		// One frame: Start once for each behaviour not yet started, FixedUpdate, OnGUI, then the
		// frame's destroys. The scripts' methods are private, so they are found by name.
		public static void RunFrame()
		{
			MonoBehaviour[] Behaviours = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour Behaviour in Behaviours)
			{
				if (!Behaviour.Started)
				{
					Behaviour.Started = true;
					Call(Behaviour, "Start");
				}
			}
			Time.fixedTime += Time.fixedDeltaTime;
			foreach (MonoBehaviour Behaviour in Behaviours)
				Call(Behaviour, "FixedUpdate");
			GUI.Drawn.Clear();
			foreach (MonoBehaviour Behaviour in Behaviours)
				Call(Behaviour, "OnGUI");
			GUI.Click = null;
			foreach (Object Obj in Destroyed)
			{
				if (Obj is GameObject Gone)
					Remove(Gone);
			}
			Destroyed.Clear();
		}

		static void Call(MonoBehaviour Behaviour, string Method)
		{
			Behaviour.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(Behaviour, null);
		}

		// A destroyed object's children go with it.
		static void Remove(GameObject Gone)
		{
			Objects.Remove(Gone);
			foreach (Transform Child in Gone.transform.Children.ToArray())
				Remove(Child.gameObject);
			Gone.transform.parent = null;
		}
	}

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime;
	}

	public static class Input
	{
		static bool[] MouseButtons = new bool[3];

		// Screen pixels, bottom-left origin, set by the host.
		public static Vector3 mousePosition;

		public static bool GetMouseButton(int button)
		{
			return MouseButtons[button];
		}

		public static void SetMouseButton(int button, bool down)
		{
			MouseButtons[button] = down;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
}
