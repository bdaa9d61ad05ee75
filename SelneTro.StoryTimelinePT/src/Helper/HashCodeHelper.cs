/*
 * Collects the hash codes of added values and combines them with XOR into one hash.
 */
using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Helper
{
    public class HashCodeHelper
    {
        public void Add<T>(T value)
        {
            // A null value contributes 0, which leaves the XOR result unchanged.
            _hashCodes.Add(value != null ? value.GetHashCode() : 0);
        }

        /// <summary>
        /// Returns 0 when nothing was added. XOR ignores order, and two equal values cancel out:
        /// adding 5 and then 5 gives 0.
        /// </summary>
        public int ToHashCode()
        {
            var retHashCode = 0;
            foreach (var hashCode in _hashCodes)
            {
                retHashCode ^= hashCode;
            }
            return retHashCode;
        }

        private readonly IList<int> _hashCodes = new List<int>();
    }
}
