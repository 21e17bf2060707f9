/*
 * Moves this object forward every frame at GameManager.gameSpeed while a game runs. It listens for
 * game start and end events only while enabled, and onContinue can restart movement without a
 * start event.
 */
using QuaroNor;
using UnityEngine;

namespace QuaroNor.UI
{
	public class MoveForward : MonoBehaviorHelper
	{
		public bool isStarted;
		bool looked;

		void OnEnable()
		{
			GameManager.OnGameStarted += OnGameStarted;
			GameManager.OnGameEnded += OnGameEnded;
		}

		void OnDisable()
		{
			GameManager.OnGameStarted -= OnGameStarted;
			GameManager.OnGameEnded -= OnGameEnded;
		}

		internal void OnGameStarted(){
			Debug.Log("OnGameStarted");
			isStarted = true;
		}

		public void onContinue(){
			Debug.Log("onContinue");
			isStarted = true;
		}

		void OnGameEnded()
		{
			isStarted = false;
		}

		public void look(bool look){
			looked = look;
		}



		void Update () {
			// Movement stops while the game manager reports platform editing, or after look(true),
			// until look(false).
			if (!isStarted || (gameManager != null && gameManager.platformEditting)) return ;
			if (looked) return;
			// Scaling by Time.deltaTime makes the distance per second equal gameSpeed at any frame
			// rate.
			transform.Translate(Vector3.forward * GameManager.gameSpeed * Time.deltaTime);
        }
	}
}
