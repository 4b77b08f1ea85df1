/*
 * Static entry point that owns the board View and both players' message components, and forwards
 * game calls to them. Init must run before anything else. It takes the message components from the
 * pack's two message areas, and GetComponent gives null if none is attached. Player-specific calls
 * route on the player value, and any value other than Player1 or Player2 is ignored. Erase drops
 * all three references.
 */
using Common;
using Common.Pack;
using Customer.Slob.Model;
using Customer.Slob.Model.View;

namespace Customer.Slob.Proxy
{
    public class ViewProxy
    {
        static View _view;
        static View_Messages _viewMessages_player1,
                                _viewMessages_player2;
        public static void Init(ViewPack viewPack)
        {
            _view = new View(viewPack);

            _viewMessages_player1 = viewPack.Player1MessArea.GetComponent<View_Messages>();
            _viewMessages_player2 = viewPack.Player2MessArea.GetComponent<View_Messages>();
        }

        public static void BuildCard(GeneratedCard generatedCard)
        {
            _view.CreateCards(generatedCard);
        }
        public static void CardsDown()
        {
            _view.DownCard();
        }

        /// <summary>
        /// Only the named player's area changes; the other player's messages stay as they are.
        /// </summary>
        public static void ShowMessage(MessPack messPack)
        {
            switch (messPack.Player)
            {
                case Players.Player1:
                    _viewMessages_player1.ShowMess(messPack.MessType);
                    break;
                case Players.Player2:
                    _viewMessages_player2.ShowMess(messPack.MessType);
                    break;
            }
        }

        public static void ShowMessageWarning(Players player)
        {
            switch (player)
            {
                case Players.Player1:
                    _viewMessages_player1.ShowWarning();
                    break;
                case Players.Player2:
                    _viewMessages_player2.ShowWarning();
                    break;
            }
        }

        /// <summary>
        /// HideAll leaves the warning sprite as it is; ShowMessage with Good or YouWon clears it.
        /// </summary>
        public static void HideMessages()
        {
            _viewMessages_player1.HideAll();
            _viewMessages_player2.HideAll();
        }

        public static void ShowFoodChecks(ChecksPack checksPack)
        {
            _view.UpdateChecks(checksPack);
        }

        public static void ToTrash(TrashPack trashPack)
        {
            _view.ToTrash(trashPack);
        }

        public static void ExtractByTrash(Players player)
        {
            _view.ExtractByTrash(player);
        }

        public static void OnRat(RatPack ratPack)
        {
            _view.OnRat(ratPack);
        }

        /// <summary>
        /// Clears the rat and trash suggestion sprites on both sides, leaving other messages
        /// showing.
        /// </summary>
        public static void HideSuggestionMessages()
        {
            _viewMessages_player1.HideSuggestions();
            _viewMessages_player2.HideSuggestions();
        }

        public static void Erase()
        {
            _view = null;
            _viewMessages_player1 =
                                _viewMessages_player2 = null;
        }

        public static void OnHand(HandPackGameSend handPackGameSend)
        {
            _view.OnHand(handPackGameSend);
        }

        public static void RetrieveMysteryBox()
        {
            _view.GetMysteryBox();
        }
    }
}
