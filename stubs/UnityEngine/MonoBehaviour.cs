// Stand-in for Unity's MonoBehaviour and coroutines (StartCoroutine with yield null, WaitForSeconds in
// scaled time, WaitForEndOfFrame, nested coroutines and AsyncOperation). Written from the game's calls.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingFor;
		internal int resumeFrame;
		internal float resumeTime;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal float progressField;
		internal bool doneField;
		public bool allowSceneActivation = true;
		public float progress { get { return progressField; } }
		public bool isDone { get { return doneField; } }
	}
}
