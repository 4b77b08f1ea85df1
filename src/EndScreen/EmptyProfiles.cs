/*
 * Removes placeholder profile slots. HideProfiles destroys the first count of the four slots in
 * order, so count 0 removes none and a count above 4 throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EndScreen
{
    public class EmptyProfiles : MonoBehaviour
    {
        public GameObject prof1;
        public GameObject prof2;
        public GameObject prof3;
        public GameObject prof4;

        public void HideProfiles(int count)
        {
            List<GameObject> profiles = new List<GameObject>() {prof1, prof2, prof3, prof4};
            for (int i = 0; i < count; i++)
            {
                Destroy(profiles[i]);
            }
        }
    }
}
