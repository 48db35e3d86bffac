// Stand-in for CRIWARE's movie playback for Unity (CriWare, CriMana.Player, CriManaMovieMaterial,
// CriManaMovieControllerForUI; no decoding here): a movie "plays" for 30 frames after Play, then its
// player reports PlayEnd, so code that waits for the end goes on.
using UnityEngine;

public static class CriWare
{
	/// <summary>Where CRI data is installed: the app's persistent data folder.</summary>
	public static string installTargetPath { get { return Application.persistentDataPath; } }
}

namespace CriMana
{
	public class Player
	{
		public enum Status { Stop, Playing, PlayEnd, Error }
		const int MovieFrames = 30;
		string moviePath;
		int startFrame;
		bool started;

		public void SetFile(object binder, string moviePath) { this.moviePath = moviePath; }

		public Status status
		{
			get { return !started ? Status.Stop : Time.frameCount - startFrame < MovieFrames ? Status.Playing : Status.PlayEnd; }
		}

		internal void Start() { started = true; startFrame = Time.frameCount; }
		internal void Stop() { started = false; }
	}
}

public class CriManaMovieMaterial : MonoBehaviour
{
	CriMana.Player moviePlayer;
	public CriMana.Player player { get { return moviePlayer ?? (moviePlayer = new CriMana.Player()); } }
	public void Play() { player.Start(); }
	public void Stop() { player.Stop(); }
}

public class CriManaMovieControllerForUI : CriManaMovieMaterial { }
