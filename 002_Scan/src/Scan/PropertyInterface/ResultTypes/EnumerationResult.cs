using System.Collections.Generic;
using System.Linq;

namespace Scan.PropertyInterface.ResultTypes
{
    /// <summary>
    /// Class representing an enumeration with hardcoded and localized name.
    /// </summary>
    public class EnumerationResult<T>
    {
        public EnumerationResult(IList<T> hardcoded, IList<string> localized)
        {
            Hardcoded = hardcoded.ToList();
            Localized = localized.ToList();
        }

        /// <summary>
        /// Empty instance.
        /// </summary>
        public static EnumerationResult<T> Empty => new(new List<T>(), new List<string>());
        /// <summary>
        /// List containing hardcoded values.
        /// </summary>
        public List<T> Hardcoded { get; }
        /// <summary>
        /// List containing localized names. Their indices should match <see cref="Hardcoded"/>.
        /// </summary>
        public List<string> Localized { get; }

        /// <summary>
        /// Removes hardcoded item and its localized counterpart.
        /// </summary>
        /// <param name="hardcodedItem">Hardcoded item.</param>
        public void Remove(T hardcodedItem)
        {
            int index = Hardcoded.IndexOf(hardcodedItem);
            if (index < 0)
                return;

            Hardcoded.RemoveAt(index);
            Localized.RemoveAt(index);
        }

        /// <summary>
        /// Removes hardcoded items and their localized counterparts.
        /// </summary>
        /// <param name="hardcodedItems">Enumerable of hardcoded items.</param>
        public void Remove(IEnumerable<T>? hardcodedItems)
        {
            if (hardcodedItems is null)
                return;
            foreach (var item in hardcodedItems)
                Remove(item);
        }
    }
}
