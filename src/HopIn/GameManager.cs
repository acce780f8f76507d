using UnityEngine;

namespace HopIn
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public GameObject Player;
        public GameObject hurtsEffect;
        public Camera mainCamera;
        public float Delta;
        public bool IsGameOver;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// What the game-over screen's restart button calls: a new run from the start position.
        /// </summary>
        public void Restart()
        {
            IsGameOver = false;
            Player.GetComponent<MovePlayer>().SetUpInitProperties();
            MenuManager.Instance.tapToJump.SetActive(true);
        }
    }
}
