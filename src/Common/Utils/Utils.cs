using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = System.Random;
using Common.Pack;

namespace Common.Utils
{
    /// <summary>
    /// General helpers shared by scenes.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// One System.Random for every shuffle, so shuffles made within the same tick differ.
        /// </summary>
        private static readonly Random Rng = new Random();

        /// <summary>
        /// Метод, который перемешивает список
        /// </summary>
        /// <typeparam name="T">Любой тип</typeparam>
        /// <param name="list">Исходный список</param>
        /// <returns>Перемешанный список из элементов исходного</returns>
        public static List<T> RandomizeList<T>(List<T> list)
        {
            // Builds a permutation of indices by rejection: draws repeat until every index 0..n-1
            // has appeared once, so cost grows quickly with list size.
            var tempArray = new List<int>();
            var listLength = list.Count;
            int randNumb;

            while (tempArray.Count < listLength)
            {
                randNumb = Rng.Next(listLength);
                if (!tempArray.Contains(randNumb))
                {
                    tempArray.Add(randNumb);
                }
            }

            // Returns a new list; the input list is left unchanged. An empty input yields an empty
            // list.
            var newList = new List<T>();
            for (var i = 0; i < listLength; i++)
            {
                newList.Add(list[tempArray[i]]);
            }

            return newList;
        }

        /// <summary>
        /// Корутина, которая вызывает делегат через определённое время
        /// </summary>
        /// <param name="time">Время задержкти в секундах</param>
        /// <param name="onTimesUp">Делегат, который можно сразу реализовать через лямбда-функцию</param>
        public static IEnumerator SetTimer(float time, OnTimesUp onTimesUp)
        {
            // Scaled time, so pausing via Time.timeScale also delays the callback.
            yield return new WaitForSeconds(time);
            onTimesUp();
        }

        /// <summary>
        /// Метод, который для всех детей переданного контейнера вызывает Destroy()
        /// </summary>
        /// <param name="container">Контейнер, из которого нужно удалить детей</param>
        public static void ClearContainer(Transform container)
        {
            // Children are copied to a list first because destroying while enumerating the
            // transform would change it; Destroy is deferred to the end of the frame.
            var children = container.Cast<Transform>().Select(child => child.gameObject).ToList();
            children.ForEach(o => Object.Destroy(o.gameObject));
        }
    }
}
