/*
 * Holds one player's state between scenes: which foods they hold, the customers they have
 * finished, the names of items in their trash, and whether they won last. Each collection starts
 * empty and can be replaced whole through its setter.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class Player
    {
        private Dictionary<FoodType, bool> _holdedFood = new Dictionary<FoodType, bool>();
        private List<Customer> _customersDone = new List<Customer>();
        private List<string> _inTrash = new List<string>();
        public bool LastWon;

        public List<string> InTrash
        {
            get { return _inTrash; }
            set { _inTrash = value; }
        }

        public Dictionary<FoodType, bool> HoldedFood
        {
            get { return _holdedFood; }
            set { _holdedFood = value; }
        }

        public List<Customer> CustomersDone
        {
            get { return _customersDone; }
            set { _customersDone = value; }
        }
    }
}
