/*
 * Keeps one of two end-screen buttons and waits for a touch. A Show call stores the callback and
 * destroys the other button's object. Update then polls touches and fires the callback on the
 * first touch that begins.
 */
using UnityEngine;

namespace EndScreen
{
    public delegate void OnTouchScreen();

    public class Buttons : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _continueBtn;
        [SerializeField] private SpriteRenderer _mainMenuBtn;
        /// <summary>
        /// Cleared on the first began touch, so the callback runs at most once per instance.
        /// </summary>
        private bool _flag_useTouch = true;
        private OnTouchScreen _onTouch;

        public void ShowContinueButton(OnTouchScreen onTouch)
        {
            _onTouch = onTouch;
            Destroy(_mainMenuBtn.gameObject);
        }

        public void ShowMainMenuButton(OnTouchScreen onTouch)
        {
            _onTouch = onTouch;
            Destroy(_continueBtn.gameObject);
        }

        private void Update()
        {
            if (!_flag_useTouch)
            {
                return;
            }

            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    _flag_useTouch = false;
                    _onTouch();
                    break;
                }
            }
        }
    }
}
