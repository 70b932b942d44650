using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Zenject;

using zaltanix.kernel;
using zaltanix.corebase.user;

namespace zaltanix.game.ui
{
    /// <summary>
    /// The boot scene's splash: shows the bundle download progress, login errors and the player's
    /// id; its enter button takes the game into the first game scene. The welcome back task fades
    /// it out through canvasGroup.
    /// </summary>
    public class SplashScreen : MonoBehaviour
    {
        public CanvasGroup canvasGroup;

        public TextMeshProUGUI downloadingText;

        public TextMeshProUGUI errorText;

        public TextMeshProUGUI userInfoText;

        public Button enterButton;

        /// <summary>The scene the enter button enters.</summary>
        public int sceneId = 1;

        [Inject]
        private Kernel _kernel;

        [Inject(Id = "localplayer")]
        private UserModel _user;

        void Awake()
        {
            enterButton.onClick.AddListener(OnEnterButtonClick);
            errorText.gameObject.SetActive(false);
        }

        public void OnEnterButtonClick()
        {
            // The button is pressed once; the kernel then runs the scene's enter tasks.
            enterButton.gameObject.SetActive(false);
            _kernel.EnterScene(sceneId);
        }

        public void ShowError(string message)
        {
            errorText.text = message;
            errorText.gameObject.SetActive(true);
        }

        public void RefreshUserInfo()
        {
            userInfoText.text = "ID: " + _user.id_user;
        }
    }
}
