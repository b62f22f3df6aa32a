using UnityEngine;

namespace OneShot.Managers
{
    /// <summary>
    /// The scene's single manager: hands out the download manager beside it and the company logo.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance { get; private set; }

        [SerializeField] private Texture2D logo;

        public ExportDpDownloadManager ExportDpDownloadManager { get; private set; }

        private void Awake()
        {
            Instance = this;
            ExportDpDownloadManager = GetComponent<ExportDpDownloadManager>();
        }

        /// <summary>
        /// Null when no logo is set.
        /// </summary>
        public Texture2D GetLogo()
        {
            return logo;
        }
    }
}
