// Stand-in for Unity's UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Assertions (nothing is
// drawn): the parts the game names, holding their state.
using System;

namespace UnityEngine.UI
{
	public class RawImage : Behaviour
	{
		public Texture texture { get; set; }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception { public AssertionException(string message) : base(message) { } }

	public static class Assert
	{
		public static void IsTrue(bool condition) { if (!condition) throw new AssertionException("Value was False"); }
	}
}
