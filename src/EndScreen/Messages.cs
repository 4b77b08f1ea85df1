using UnityEngine;

namespace EndScreen
{
    public class Messages : MonoBehaviour
    {
        public SpriteRenderer Winner;
        public SpriteRenderer Loser;
        public SpriteRenderer YouWinTheGame;
        public SpriteRenderer WinnerByDefault;

        /// <summary>
        /// All four messages start hidden; ShowMess turns on just one.
        /// </summary>
        public void Awake()
        {
            Winner.enabled = false;
            Loser.enabled = false;
            YouWinTheGame.enabled = false;
            WinnerByDefault.enabled = false;
        }

        /// <summary>
        /// Unknown message names fall back to Winner. Each message pops in after a random delay of
        /// 0.5 to 0.75 s by growing from zero to full scale with an overshoot ease.
        /// </summary>
        public void ShowMess(string messType)
        {
            SpriteRenderer mess = Winner;

            switch (messType)
            {
                case "winner":
                    mess = Winner;
                    break;
                case "loser":
                    mess = Loser;
                    break;
                case "youWin":
                    mess = YouWinTheGame;
                    break;
                case "winnerByDefault":
                    mess = WinnerByDefault;
                    break;
            }

            float delay = Random.Range(0.5f, 0.75f);

            mess.enabled = true;
            mess.transform.localScale = Vector3.zero;
            iTween.ScaleTo(mess.gameObject,
                iTween.Hash("scale", Vector3.one, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
        }
    }
}
