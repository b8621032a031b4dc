// Stand-in for the Unity engine: Camera (orthographic math), renderers, materials and textures (nothing is drawn).
using System;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		float aspect => (float)Screen.width / Screen.height;

		/// <summary>The enabled camera tagged MainCamera on an active object, else the first such camera.</summary>
		public static Camera main
		{
			get
			{
				var live = Engine.cameras.Where(c => !c.wasDestroyed && c.isEnabledFlag && c.gameObject.activeInHierarchy).ToArray();
				return live.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")) ?? live.FirstOrDefault();
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var p = transform.position;
			return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
				p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var p = transform.position;
			return new Vector3((position.x - p.x) / (2f * orthographicSize * aspect) + 0.5f,
				(position.y - p.y) / (2f * orthographicSize) + 0.5f, position.z - p.z);
		}
	}

	public class Renderer : Component
	{
		Material mat;
		public Material material { get => mat ??= new Material(); set => mat = value; }
		/// <summary>A unit box scaled by the transform.</summary>
		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		// A 1x1 transparent PNG.
		static readonly byte[] blankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		internal byte[] png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>The bytes the texture was made from, else a blank PNG.</summary>
		public byte[] EncodeToPNG() => (byte[])(png ?? blankPng).Clone();
	}
}
