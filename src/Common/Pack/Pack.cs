using System.Collections.Generic;
using Common.EventSystem.Streams;
using UnityEngine;
using Common.Model;

namespace Common.Pack
{
    /// <summary>
    /// Класс, который генерирует карточку
    /// На основе переданной информации - DataFood
    /// Содержит ключевые особенности карты - TrashCard, GoodFood
    /// Для левелей все карты одинаковые, кроме еды, которая в них лежит
    /// </summary>
    public class GeneratedCard
    {
        /// <summary>
        /// Food type to Resources prefab key; MysteryBox uses the first entry's value on a win.
        /// </summary>
        public Dictionary<FoodType, string> DataFood;
        public bool GoodFood;
        public bool TrashCard;
        public HandPack HandPack;
    }

    /// <summary>
    /// Описание вьюшек карты
    /// </summary>
    public class ViewPack
    {
        public GameObject MainGO;
        public Transform Player1Area;
        public Transform Player1MessArea;
        public Transform Player1TrashArea;
        public GameObject Player1Checks;
        public Transform Player2Area;
        public Transform Player2MessArea;
        public Transform Player2TrashArea;
        public GameObject Player2Checks;
    }

    /// <summary>
    /// Описание базового события для игрового мира
    /// Наследующиеся классы используются для перехвата конкретных событий
    /// </summary>
    public class Pack
    {
        public Players Player;
    }

    /// <summary>
    /// Событие беспорядка
    /// </summary>
    public class MessPack : Pack
    {
        public MessTypes MessType;
    }

    /// <summary>
    /// Событие проверки карты
    /// </summary>
    public class ChecksPack : Pack
    {
        public FoodType Food;
    }

    /// <summary>
    /// Событие обработки мусора
    /// </summary>
    public class TrashPack : Pack
    {
        public int UpdatedCount;
    }

    /// <summary>
    /// Описание события обработки рук
    /// Кого и что тыкает
    /// </summary>
    public class HandPack
    {
        /// <summary>
        /// FoodType.Empty means nothing is passed in that direction.
        /// </summary>
        public FoodType Player1TakeFromPlayer2;
        public FoodType Player2TakeFromPlayer1;
    }

    /// <summary>
    /// Событие для прокидывания данных и состояний рук в игру после хлопка Player1 и Player2
    /// </summary>
    public class HandPackGameSend : Pack
    {
        public HandPack HandPackage;
    }

    /// <summary>
    /// Событие, связанное с крысой
    /// </summary>
    public class RatPack : Pack
    {
        public FoodType Food;
    }

    /// <summary>
    /// Специфическое событие, которое может использоваться только в игре с таинственными коробками
    /// Оно передает ссылки совместно на 2 таинственные коробки
    /// </summary>
    public class MysteryBoxPack
    {
        /// <summary>
        /// Both players' boxes so the receiver can compare TouchCount values.
        /// </summary>
        public MysteryBox box1;
        public MysteryBox box2;
    }
}
