/*
 * Shows and hides one player's message sprites, looked up by message type from a serialized list.
 * Awake builds the type-to-sprite map and hides everything. The warning sprite is kept apart:
 * HideAll leaves it alone, ShowWarning turns it on, and a Good or YouWon message turns it off.
 * ShowMess plays a sound for the rat and trash suggestions without enabling their sprites. For
 * other types it hides those suggestions, enables the requested sprite and pops end-of-level
 * messages in with an elastic scale.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Pack;
using UnityEngine;

namespace Customer.Slob.Model.View
{
    public class View_Messages : MonoBehaviour
    {
        [SerializeField]
        private MessagesPack[] _messagesPack;

        /// <summary>
        /// Filled once in Awake; Add throws if two entries share a message type, and any later
        /// lookup of a type missing from the list throws.
        /// </summary>
        private Dictionary<MessTypes, SpriteRenderer> _messPackMap = new Dictionary<MessTypes, SpriteRenderer>();
        private void Awake()
        {
            foreach (MessagesPack item in _messagesPack)
            {
                _messPackMap.Add(item.MessType, item.SpriteReader);
            }
            HideAll();
            _messPackMap[MessTypes.Warning].enabled = false;
            // When GameProgress.TimeDelayStartAction is above 2, Intro grows from zero to its
            // original x scale on all three axes over 4 seconds, so a sprite scaled unevenly comes
            // back uniform.
            if (GameProgress.TimeDelayStartAction > 2)
            {
                _messPackMap[MessTypes.Intro].enabled = true;
                float scale = _messPackMap[MessTypes.Intro].transform.localScale.x;
                _messPackMap[MessTypes.Intro].transform.localScale = Vector3.zero;
                iTween.ScaleTo(_messPackMap[MessTypes.Intro].gameObject, iTween.Hash("scale", scale * Vector3.one, "time", 4, "easetype", iTween.EaseType.easeOutElastic));
            }
        }

        internal void HideAll()
        {
            foreach (KeyValuePair<MessTypes, SpriteRenderer> item in _messPackMap.Where(item => item.Key != MessTypes.Warning))
            {
                item.Value.enabled = false;
            }
        }

        internal void HideSuggestions()
        {
            _messPackMap[MessTypes.RatAppears].enabled = false;
            _messPackMap[MessTypes.TrashAppears].enabled = false;
        }

        internal void ShowMess(MessTypes messTypes)
        {
            switch (messTypes)
            {
                // Suggestions only play their sound here; this method does not switch their
                // sprites on.
                case MessTypes.RatAppears:
                case MessTypes.TrashAppears:
                    switch (messTypes)
                    {
                        case MessTypes.RatAppears:
                            GameProgress.Sounds.PlaySound("RatAppear");
                            break;
                        case MessTypes.TrashAppears:
                            GameProgress.Sounds.PlaySound("TrashAppear");
                            break;
                    }
                    break;
                default:
                    HideSuggestions();
                    _messPackMap[messTypes].enabled = true;
                    // End-of-level messages get a sound and the same grow-from-zero pop as the
                    // intro, lasting GameProgress.TimeDelayEndLevel.
                    if (messTypes == MessTypes.ToManyTrash || messTypes == MessTypes.YouWon)
                    {

                        GameProgress.Sounds.PlaySound(messTypes == MessTypes.ToManyTrash ? "Loser" : "Served");

                        float scale = _messPackMap[messTypes].transform.localScale.x;
                        _messPackMap[messTypes].transform.localScale = Vector3.zero;
                        iTween.ScaleTo(_messPackMap[messTypes].gameObject, iTween.Hash("scale", scale * Vector3.one, "time", GameProgress.TimeDelayEndLevel, "easetype", iTween.EaseType.easeOutElastic));
                    }
                    break;
            }
            // Runs after either branch, so a Good or YouWon message also clears a warning that
            // ShowWarning turned on.
            if (messTypes == MessTypes.Good || messTypes == MessTypes.YouWon)
                _messPackMap[MessTypes.Warning].enabled = false;
        }

        internal void ShowWarning()
        {
            _messPackMap[MessTypes.Warning].enabled = true;
        }

    }
}
