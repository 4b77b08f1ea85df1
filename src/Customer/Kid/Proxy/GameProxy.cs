using Common.Pack;
using Customer.Kid.Model.Logic;
using UnityEngine;

namespace Customer.Kid.Proxy
{
    /// <summary>
    /// Static front for the Kid's game logic; Init must run before any call, and calls after Erase
    /// throw until Init runs again.
    /// </summary>
    public class GameProxy
    {
        static Game _game;
        public static void Init(MonoBehaviour mono)
        {
            _game = new Game(mono);
        }

        public static void GameNextCard()
        {
            _game.GenerateCard();
        }

        public static void OnShout(Players pType)
        {
            _game.OnPlayerPress(pType);
        }

        public static void Erase()
        {
            _game = null;
        }

        public static void SetMysteriesBox(MysteryBoxPack mBoxPack)
        {
            _game.SetMysteriesBox(mBoxPack.box1, mBoxPack.box2);
        }

        public static void OnMysteryBoxPress(Players player)
        {
            _game.OnPlayerPressMysteryBox(player);
        }

        public static void StopMysteryBox()
        {
            _game.StopMysteryBox();
        }
    }
}
