/*
 * Pairs a message type with the sprite that shows it, filled in the inspector.
 */
using Common.Pack;
using UnityEngine;

namespace Customer.Slob.Model.View
{
    [System.Serializable]
    public class MessagesPack
    {
        public MessTypes MessType;
        public SpriteRenderer SpriteReader;
    }
}
