/*
 * Keeps the DP1 map scale denominators and the index picked from a dropdown. It turns the
 * denominators into labels such as 1/2000 and returns the chosen scale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OneShot.Mode2d.GeoLocation
{
    /// <summary>
    /// Holds the DP1 map scales (1/N) and the chosen one.
    /// </summary>
    public class GeoLocationView : MonoBehaviour
    {
        [SerializeField] private int[] dp1Scales = { 500, 1000, 2000, 5000, 10000 };
        /// <summary>
        /// Index into dp1Scales; 2 picks 2000 with the default array. Any index is stored as given,
        /// and one outside the array makes GetCurrentDp1Scale throw.
        /// </summary>
        [SerializeField] private int dp1ScaleIndex = 2;

        public List<string> GetDp1ScaleDropDownValues()
        {
            // Labels come out in array order, so a dropdown index maps straight onto dp1Scales.
            return dp1Scales.Select(scale => "1/" + scale).ToList();
        }

        public void OnDp1ScaleValueChanged(int index)
        {
            dp1ScaleIndex = index;
        }

        public int GetCurrentDp1Scale()
        {
            return dp1Scales[dp1ScaleIndex];
        }

        public int GetIndexOfDp1Scale()
        {
            return dp1ScaleIndex;
        }
    }
}
