// Stand-in for Unity's UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Assertions (nothing is
// drawn): the parts the game names, holding their state.
using System;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
		public Texture mainTexture { get { return texture; } }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current { get; set; }
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception { public AssertionException(string message) : base(message) { } }

	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) throw new AssertionException(message ?? "Value was False"); }
	}
}
