// A plain stand-in for the Unity engine: the scene's objects and components, only the members the
// game's scripts and the example call. Nothing is drawn and no sound is made.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// Takes effect at the end of the frame, as in Unity.
		public static void Destroy(Object obj)
		{
			PlayerLoop.Destroyed.Add(obj);
		}

		// The active objects of the scene, and the components on them, that are a T.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> Found = new List<T>();
			foreach (GameObject Obj in PlayerLoop.Objects)
			{
				if (!Obj.activeSelf)
					continue;
				if (Obj is T FoundObj)
					Found.Add(FoundObj);
				foreach (Component Comp in Obj.Components)
				{
					if (Comp is T FoundComp)
						Found.Add(FoundComp);
				}
			}
			return Found.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> Components = new List<Component>();

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Add(new Transform());
			PlayerLoop.Objects.Add(this);
		}

		public Renderer renderer => GetComponent<Renderer>();

		public static GameObject Find(string name)
		{
			return PlayerLoop.Objects.Find(Obj => Obj.activeSelf && Obj.name == name);
		}

		// The type is found by its name among the loaded assemblies, as Unity 4 did.
		public Component AddComponent(string className)
		{
			foreach (Assembly Asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type Found = Asm.GetType(className) ?? Asm.GetType("UnityEngine." + className);
				if (Found != null && typeof(Component).IsAssignableFrom(Found))
					return Add((Component)Activator.CreateInstance(Found));
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return Components.Find(Comp => Comp is T) as T;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		Component Add(Component Comp)
		{
			Comp.gameObject = this;
			Components.Add(Comp);
			return Comp;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Renderer renderer => gameObject.renderer;
		public AudioSource audio => gameObject.GetComponent<AudioSource>();
	}

	// Positions only add up along the hierarchy; rotation and scale are kept but not applied.
	public class Transform : Component
	{
		internal List<Transform> Children = new List<Transform>();
		Transform ParentTransform;

		public Vector3 localPosition;
		public Vector3 localScale;
		public Quaternion localRotation;

		public Vector3 position
		{
			get { return ParentTransform == null ? localPosition : ParentTransform.position + localPosition; }
			set { localPosition = ParentTransform == null ? value : value - ParentTransform.position; }
		}

		// A new parent keeps the world position, as in Unity.
		public Transform parent
		{
			get { return ParentTransform; }
			set
			{
				Vector3 World = position;
				ParentTransform?.Children.Remove(this);
				ParentTransform = value;
				value?.Children.Add(this);
				position = World;
			}
		}

		public int childCount => Children.Count;

		public Transform GetChild(int index)
		{
			return Children[index];
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool Started;
	}

	public class Renderer : Component
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
	}

	// Nothing is drawn, so a sprite keeps nothing of its texture.
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite();
		}
	}

	public class Texture : Object
	{
	}

	// A blank texture: the art is not here.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public class CircleCollider2D : Component
	{
		public float radius;
	}

	// Makes no sound: it counts the times it was played.
	public class AudioSource : Component
	{
		public int PlayCount;

		public void Play()
		{
			PlayCount++;
		}
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 600;
	}

	// An orthographic camera: orthographicSize is half the height it shows, in world units.
	public class Camera : Component
	{
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				Camera[] Cameras = FindObjectsOfType<Camera>();
				return Cameras.Length > 0 ? Cameras[0] : null;
			}
		}

		float UnitsPerPixel => 2 * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 Eye = transform.position;
			return new Vector3(Eye.x + (position.x - Screen.width / 2f) * UnitsPerPixel, Eye.y + (position.y - Screen.height / 2f) * UnitsPerPixel, Eye.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 Eye = transform.position;
			return new Vector3((position.x - Eye.x) / UnitsPerPixel + Screen.width / 2f, (position.y - Eye.y) / UnitsPerPixel + Screen.height / 2f, position.z - Eye.z);
		}
	}
}
