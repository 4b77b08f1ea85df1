/*
 * Places the sprites of the customers a player finished into a row of four cells and removes the
 * rest. ShowCustomer activates the matching sprite and records the customer. It positions the
 * sprite from the cell's x, a per-customer x offset and a per-customer y. Done then destroys every
 * sprite whose customer was never recorded, so it must follow all ShowCustomer calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Model = Common.Model;

namespace EndScreen
{
    public class CustomersProfile : MonoBehaviour
    {
        public SpriteRenderer Clown;
        public SpriteRenderer Robber;
        public SpriteRenderer Family;
        public SpriteRenderer WarHero;
        public SpriteRenderer Kid;
        public SpriteRenderer MovieStar;
        public SpriteRenderer Slob;

        /// <summary>
        /// X centres of the four cells, symmetric around zero: -180, -60, 60 and 180. cellCount
        /// indexes this list, so values outside 0 to 3 throw ArgumentOutOfRangeException.
        /// </summary>
        private readonly List<float> _xCellPos = new List<float>() {-45f * 4, -45f * 4 / 3, 45f * 4 / 3, 45f * 4};

        /// <summary>
        /// Per-customer nudge added to the cell x. For example, Kid in cell 1 lands at -60 + 20 =
        /// -40, and MovieStar in cell 3 at 180 - 40 = 140.
        /// </summary>
        private readonly Dictionary<Model.Customer, float> _xOffset = new Dictionary<Model.Customer, float>()
        {
            {Model.Customer.Clown, 0}, {Model.Customer.Family, 0}, {Model.Customer.Kid, 20},
            {Model.Customer.MovieStar, -40}, {Model.Customer.Robber, 0}, {Model.Customer.Slob, 0},
            {Model.Customer.WarHero, 0}
        };

        /// <summary>
        /// Vertical position per customer, independent of the cell; Kid sits 5 units lower than the
        /// rest.
        /// </summary>
        private readonly Dictionary<Model.Customer, float> _yCellPos = new Dictionary<Model.Customer, float>()
        {
            {Model.Customer.Clown, -390f}, {Model.Customer.Family, -390f}, {Model.Customer.Kid, -395f},
            {Model.Customer.MovieStar, -390f}, {Model.Customer.Robber, -390f}, {Model.Customer.Slob, -390f},
            {Model.Customer.WarHero, -390f}
        };

        /// <summary>
        /// Customers shown so far; Done reads it to decide which sprites survive.
        /// </summary>
        private readonly List<Model.Customer> _remCustomers = new List<Model.Customer>();

        public void ShowCustomer(int cellCount, Model.Customer customerProfName)
        {
            // Recorded before the switch. Each customer has a single sprite, so a customer shown
            // twice ends up in the later cell.
            _remCustomers.Add(customerProfName);

            switch (customerProfName)
            {
                case Model.Customer.Clown:
                    // Every case uses the same position formula; only the target sprite differs.
                    Clown.gameObject.SetActive(true);
                    Clown.transform.localPosition = new Vector3(_xCellPos[cellCount] + _xOffset[customerProfName],
                        _yCellPos[customerProfName], 0);
                    break;
                case Model.Customer.Family:
                    Family.gameObject.SetActive(true);
                    Family.transform.localPosition = new Vector3(_xCellPos[cellCount] + _xOffset[customerProfName],
                        _yCellPos[customerProfName], 0);
                    break;
                case Model.Customer.Kid:
                    Kid.gameObject.SetActive(true);
                    Kid.transform.localPosition = new Vector3(_xCellPos[cellCount] + _xOffset[customerProfName],
                        _yCellPos[customerProfName], 0);
                    break;
                case Model.Customer.MovieStar:
                    MovieStar.gameObject.SetActive(true);
                    MovieStar.transform.localPosition = new Vector3(_xCellPos[cellCount] + _xOffset[customerProfName],
                        _yCellPos[customerProfName], 0);
                    break;
                case Model.Customer.Robber:
                    Robber.gameObject.SetActive(true);
                    Robber.transform.localPosition = new Vector3(_xCellPos[cellCount] + _xOffset[customerProfName],
                        _yCellPos[customerProfName], 0);
                    break;
                case Model.Customer.Slob:
                    Slob.gameObject.SetActive(true);
                    Slob.transform.localPosition = new Vector3(_xCellPos[cellCount] + _xOffset[customerProfName],
                        _yCellPos[customerProfName], 0);
                    break;
                case Model.Customer.WarHero:
                    WarHero.gameObject.SetActive(true);
                    WarHero.transform.localPosition = new Vector3(_xCellPos[cellCount] + _xOffset[customerProfName],
                        _yCellPos[customerProfName], 0);
                    break;
            }
        }

        /// <summary>
        /// Run once after every ShowCustomer call. Each sprite whose customer is absent from
        /// _remCustomers is destroyed, leaving only the shown ones.
        /// </summary>
        public void Done()
        {
            if (!_remCustomers.Contains(Model.Customer.Clown))
            {
                Destroy(Clown.gameObject);
            }

            if (!_remCustomers.Contains(Model.Customer.Family))
            {
                Destroy(Family.gameObject);
            }

            if (!_remCustomers.Contains(Model.Customer.Kid))
            {
                Destroy(Kid.gameObject);
            }

            if (!_remCustomers.Contains(Model.Customer.MovieStar))
            {
                Destroy(MovieStar.gameObject);
            }

            if (!_remCustomers.Contains(Model.Customer.Robber))
            {
                Destroy(Robber.gameObject);
            }

            if (!_remCustomers.Contains(Model.Customer.Slob))
            {
                Destroy(Slob.gameObject);
            }

            if (!_remCustomers.Contains(Model.Customer.WarHero))
            {
                Destroy(WarHero.gameObject);
            }
        }
    }
}
