/*
 * Runs one mystery box: Activate starts a countdown of DelayStart sprites, one step per second,
 * and when it runs out, taps are counted and shown as digit sprites until Deactivate reports the
 * result. Update advances the countdown only while its flag is set, and TickDelay ends it by
 * opening touch capture, so OnTouch does nothing before the countdown ends or after Deactivate. On
 * a win the box is replaced by a prefab named by the winning card's first food entry; on a draw or
 * loss it fades out behind an effect.
 */
using UnityEngine;
using Common.Utils;
using Common.Pack;
using Common.EventSystem.Streams;
using System.Collections;
using System.Linq;

namespace Common.Model
{
    public class MysteryBox : MonoBehaviour
    {
        public SpriteRenderer Message;

        public SpriteRenderer[] DelayStart;

        public GameObject[] TapsResource;
        public Transform TapsContainer;

        public Transform Box;

        public GameObject WinEffect;
        public GameObject LoseEffect;

        public int TouchCount { get; private set; }

        /// <summary>
        /// Index of the countdown sprite currently shown; TickDelay decrements it before each show,
        /// so the first tick shows index 2.
        /// </summary>
        private int _delaySeconds = 3;
        /// <summary>
        /// Seconds left until the next countdown tick; Update resets it to 1 on each tick.
        /// </summary>
        private float _oneSeconds = 1f;

        private bool _flagDelayInitCount = false;
        private bool _flagCatchTouches = false;

        public MysteryBox()
        {
            TouchCount = 0;
        }

        private void Start()
        {
            Message.enabled = false;
            foreach (var signal in DelayStart)
            {
                signal.enabled = false;
            }
        }

        private void Update()
        {
            if(!_flagDelayInitCount) return;

            // Time.deltaTime accumulates across frames, so ticks land about one second apart; a
            // long frame still gives only one tick.
            _oneSeconds -= Time.deltaTime;
            if (_oneSeconds <= 0f)
            {
                _oneSeconds = 1f;
                TickDelay();
            }
        }

        public void Activate()
        {
            _flagDelayInitCount = true;
            // The first tick runs at once, so a countdown sprite is visible immediately rather
            // than after a second.
            TickDelay();

            Message.enabled = true;

            //анимация после активации
            Message.transform.localScale = Vector3.zero;
            iTween.ScaleTo(Message.gameObject,
                iTween.Hash("scale", Vector3.one,
                            "time", 0.5f,
                            "easetype", iTween.EaseType.easeOutBack));
        }

        public void Deactivate(ResultType type, GeneratedCard WinCard)
        {
            // Clearing both flags stops the countdown and makes later OnTouch calls return early.
            _flagDelayInitCount = false;
            _flagCatchTouches = false;

            switch (type)
            {
                case ResultType.Equal:

                    //анимация - конпки шатанётся
                    iTween.ShakeRotation(TapsContainer.gameObject,
                        iTween.Hash("z", 30,
                                    "time", 0.5f));

                    HideBox();

                    break;

                case ResultType.Win:

                    // The first value of the winning card's DataFood is used as a Resources path,
                    // and the loaded prefab replaces this box at the same local spot.
                    string key = WinCard.DataFood.ElementAt(0).Value;
                    var go = Resources.Load(key) as GameObject;
                    var win = Instantiate(go) as GameObject;

                    win.name = key;
                    win.transform.parent = transform.parent;
                    win.transform.localPosition = Vector3.zero;
                    win.transform.localEulerAngles = Vector3.zero;

                    // The prefab's own background is destroyed and this box's BG is moved onto the
                    // new object, so it outlives the Destroy of this box below.
                    Destroy(win.transform.FindChild("BG").gameObject);
                    transform.FindChild("BG").parent = win.transform;

                    GameObject effect = Instantiate(WinEffect) as GameObject;
                    effect.transform.parent = null;
                    effect.transform.position = win.transform.position;
                    effect.transform.localEulerAngles = Vector3.zero;

                    Destroy(gameObject);

                    break;

                case ResultType.Lose:

                    HideBox();

                    break;
            }
        }

        private void HideBox()
        {
            GameObject effect = Instantiate(LoseEffect) as GameObject;
            effect.transform.parent = null;
            effect.transform.position = transform.position;
            effect.transform.localEulerAngles = Vector3.zero;

            // Opaque white, so only the alpha set during the fade changes the sprite's look.
            Color color = new Color();
            color.a = color.b = color.g = color.r = 1f;
            var boxRenderer = Box.GetComponent<SpriteRenderer>();

            // iTween feeds values from 1 to 0 over half a second into the onupdate callback, which
            // writes them to the box sprite's alpha.
            iTween.ValueTo(Box.gameObject,
                iTween.Hash("from", 1,
                            "to", 0,
                            "time", 0.5f,
                            "easetype", iTween.EaseType.linear,
                            "onupdate", (System.Action<object>) (newVal => 
                            {
                                color.a = (float)newVal;
                                boxRenderer.color = color;
                            })));
        }

        public void OnTouch()
        {
            // Touches are ignored until TickDelay opens capture at the end of the countdown.
            if(!_flagCatchTouches) return;
            
            GameProgress.Sounds.PlaySound("TapMysteryBox");

            TouchCount += 1;
            StartCoroutine(BoxPress());
            BuildTouchNumber();
        }

        private IEnumerator BoxPress()
        {
            // A short squash to 95% for 0.05 seconds gives visual feedback for each tap.
            Box.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            yield return new WaitForSeconds(0.05f);
            Box.localScale = Vector3.one;
        }

        private void BuildTouchNumber()
        {
            Utils.Utils.ClearContainer(TapsContainer);

            // Splits the count into tens and units: 27 gives 2 and 7. Two digits show at most 99,
            // so from 99 taps on 99 is shown.
            var tens = TouchCount >= 10 ? Mathf.FloorToInt(System.Math.Min(TouchCount, 99) / 10f) : 0;
            var units = System.Math.Min(TouchCount, 99) - tens * 10;
            // TapsResource is indexed by digit value, so it needs one prefab for each digit 0 to
            // 9.
            var go = Instantiate(TapsResource[units]) as GameObject;
            go.transform.parent = TapsContainer;
            go.transform.localEulerAngles = Vector3.zero;

            // A single digit sits centred; with two digits, tens go 10 units left and units 10
            // units right.
            if (tens == 0)
            {
                go.transform.localPosition = Vector3.zero;
            }
            else
            {
                var tensGo = Instantiate(TapsResource[tens]) as GameObject;
                tensGo.transform.parent = TapsContainer;
                tensGo.transform.localEulerAngles = Vector3.zero;

                tensGo.transform.localPosition = new Vector3(-10f, 0f, 0f);
                go.transform.localPosition = new Vector3(10f, 0f, 0f);
            }
        }

        private void TickDelay()
        {
            try
            {
                // Hides the sprite shown by the previous tick; on the first call index 3 may not
                // exist, and the error is swallowed.
                DelayStart[_delaySeconds].enabled = false;
            }
            catch (System.Exception) { }

            try
            {
                // With three sprites, indexes 2, 1 and 0 show a second apart; the next tick asks
                // for index -1, which throws, and that catch ends the countdown and starts tap
                // capture showing 0.
                DelayStart[--_delaySeconds].enabled = true;
            }
            catch (System.Exception)
            {
                _flagDelayInitCount = false;
                _flagCatchTouches = true;
                BuildTouchNumber();

                TapsContainer.localScale = Vector3.zero;
                iTween.ScaleTo(TapsContainer.gameObject,
                    iTween.Hash("scale", Vector3.one,
                                "time", 0.5f,
                                "easetype", iTween.EaseType.easeOutBack));

                // Removes the countdown message together with its parent object, so the message is
                // gone once tapping begins.
                Destroy(Message.transform.parent.gameObject);
            }
        }
    }
}
