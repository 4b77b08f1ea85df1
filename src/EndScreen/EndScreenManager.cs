/*
 * Builds the end screen from GameProgress once in Start, in a fixed order. It plays a sound, shows
 * each player's message, and removes as many empty slots as customers done. It then places each
 * done customer in consecutive cells, prunes unused customer sprites and picks the button. A touch
 * later runs ETouch, which sends an event to the BlackScreen state machine.
 */
using Common;
using UnityEngine;
using Model = Common.Model;

namespace EndScreen
{
    public class EndScreenManager : MonoBehaviour
    {
        public Messages Player1_Messages;
        public EmptyProfiles Player1_EmptyProfs;
        public CustomersProfile Player1_Customers;
        public Messages Player2_Messages;
        public EmptyProfiles Player2_EmptyProfs;
        public CustomersProfile Player2_Customers;
        public PlayMakerFSM BlackScreen;
        public Buttons ScreenButtons;

        /// <summary>
        /// Stays at its default, Continue, unless Start picks the main menu button.
        /// </summary>
        private ButtonScreenType _buttonScreenType;

        private void Start()
        {
            //Настройка звука
            if (GameProgress.Player1Progress.CustomersDone.Count == 4 ||
                GameProgress.Player2Progress.CustomersDone.Count == 4)
            {
                GameProgress.Sounds.PlaySound("EndGame");
            }
            else
            {
                GameProgress.Sounds.PlaySound("EndScreen");
            }


            //Вывод сообщений - выиграли/проиграли; сыграно 4 игры
            if (GameProgress.Player1Progress.LastWon)
            {
                // The winner's message is youWin if the winner finished 4 customers, otherwise
                // winnerByDefault if the loser has 4 or more in InTrash, otherwise winner.
                Player1_Messages.ShowMess(GameProgress.Player1Progress.CustomersDone.Count == 4 ? "youWin" :
                    GameProgress.Player2Progress.InTrash.Count >= 4 ? "winnerByDefault" : "winner");
                Player2_Messages.ShowMess("loser");
            }
            else
            {
                Player2_Messages.ShowMess(GameProgress.Player2Progress.CustomersDone.Count == 4 ? "youWin" :
                    GameProgress.Player1Progress.InTrash.Count >= 4 ? "winnerByDefault" : "winner");
                Player1_Messages.ShowMess("loser");
            }


            //Удаление неиспользованных профилей
            Player1_EmptyProfs.HideProfiles(GameProgress.Player1Progress.CustomersDone.Count);
            Player2_EmptyProfs.HideProfiles(GameProgress.Player2Progress.CustomersDone.Count);

            //Показ профилей упакованных посетителей
            int cellCount = 0;
            foreach (Model.Customer profName in GameProgress.Player1Progress.CustomersDone)
            {
                Player1_Customers.ShowCustomer(cellCount, profName);
                cellCount++;
            }

            cellCount = 0;
            foreach (Model.Customer profName in GameProgress.Player2Progress.CustomersDone)
            {
                Player2_Customers.ShowCustomer(cellCount, profName);
                cellCount++;
            }

            //Убрать не показанных посетителей
            Player1_Customers.Done();
            Player2_Customers.Done();

            //создание кнопок
            if (GameProgress.Player1Progress.CustomersDone.Count == 4 ||
                GameProgress.Player2Progress.CustomersDone.Count == 4)
            {
                ScreenButtons.ShowMainMenuButton(ETouch);
                _buttonScreenType = ButtonScreenType.MainMenu;
            }
            else
            {
                ScreenButtons.ShowContinueButton(ETouch);
            }
        }

        public void LoadMainMenu()
        {
            //загрузка главного меню
            GameProgress.ToMainMenu();
        }

        private void ETouch()
        {
            // Shrinks the first child of the buttons object to 90 percent. It then sends LeverOn
            // when the type is Continue and LeverOff when it is MainMenu.
            ScreenButtons.transform.GetChild(0).localScale = new Vector3(0.9f, 0.9f, 0.9f);
            BlackScreen.Fsm.Event(_buttonScreenType == ButtonScreenType.Continue ? "LeverOn" : "LeverOff");
        }

        private enum ButtonScreenType
        {
            Continue,
            MainMenu
        }
    }
}
