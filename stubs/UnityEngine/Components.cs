// Stand-in for the Unity engine's renderers, text, sound and animation, not Unity itself: there is no picture and no
// sound here. A renderer is a box as big as its object's world scale; AudioSource and Animation print what they play.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public Material material = new Material();

		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;

		public void Play() { Console.WriteLine("AudioSource " + name + ": play " + (clip == null ? "" : clip.name)); }
		public void Stop() { Console.WriteLine("AudioSource " + name + ": stop"); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Console.WriteLine("AudioSource: play " + clip.name); }
	}

	public class Animation : Component
	{
		public void Play(string animation) { Console.WriteLine("Animation " + name + ": play " + animation); }
	}
}
