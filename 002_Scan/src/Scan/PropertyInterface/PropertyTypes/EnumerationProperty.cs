using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ctx.Errors;
using TELSALIA.Logic.TaskWrapper;
using Scan.PropertyInterface.ResultTypes;
using Scan.State;

namespace Scan.PropertyInterface.PropertyTypes
{
    /// <summary>
    /// Class representing a hardware tag with enumerable values.
    /// </summary>
    /// <typeparam name="T">Type of the tag.</typeparam>
    /// <param name="task">Task this property handles.</param>
    /// <param name="events">Events instance.</param>
    /// <param name="tag">Hardware tag.</param>
    public class EnumerationProperty<T>(ManagedTask task, Events events, string tag, IEnumerable<T>? ignore = null)
    {
        private readonly ManagedTask task = task;
        private readonly Events events = events;
        private readonly IEnumerable<T>? ignore = ignore;
        private EnumerationResult<T>? currentEnumeration;

        /// <summary>
        /// Hardware tag.
        /// </summary>
        public string Tag { get; private set; } = tag;

        /// <summary>
        /// Checks if this hardware property is supported on the currently active scanner.
        /// </summary>
        /// <returns>True if supported, false otherwise.</returns>
        public async Task<bool> IsSupported() => await task.IsPropertySupported(Tag);

        /// <summary>
        /// Gets enumeration of available values.
        /// </summary>
        /// <returns>Enumeration, or <see cref="EnumerationResult{T}.Empty"/> if update failed.</returns>
        public async Task<EnumerationResult<T>> GetEnumeration()
        {
            if (currentEnumeration is null)
                await UpdateEnumeration();

            return currentEnumeration ?? EnumerationResult<T>.Empty;
        }

        /// <summary>
        /// Enumeration will be updated the next time it is queried or updated via <see cref="UpdateEnumeration"/>.
        /// </summary>
        public void ClearEnumeration()
        {
            currentEnumeration = null;
        }

        /// <summary>
        /// Updates enumeration values for this property.
        /// </summary>
        /// <returns>True when updated, false if update failed or is unsupported.</returns>
        public async Task<bool> UpdateEnumeration()
        {
            if (!await IsSupported())
                return false;

            var result = await task.GetPropertyEnumeration<T>(Tag);

            if (!result.Result.IsOK())
            {
                events.SendErrorOccurred(this, result.Result);
                return false;
            }

            var enumeration = new EnumerationResult<T>(
                result.Hardcoded ?? new List<T>(),
                result.Localized ?? new List<string>()
            );

            RemoveIgnored(enumeration);

            if (currentEnumeration is not null && currentEnumeration.Localized.SequenceEqual(enumeration.Localized))
                return false;

            currentEnumeration = enumeration;

            return true;
        }

        /// <summary>
        /// Removes any ignored values from enumeration.
        /// </summary>
        protected virtual void RemoveIgnored(EnumerationResult<T>? enumeration)
        {
            if (ignore is null)
                return;

            enumeration?.Remove(ignore);
        }

        /// <summary>
        /// Retrieves value of the property with its localized counterpart.
        /// </summary>
        /// <returns>Value in type of <see cref="T"/>, or <see cref="ValueResult{T}.Empty"/> if query failed.</returns>
        public async Task<ValueResult<T>> Get()
        {
            if (!await IsSupported())
                return ValueResult<T>.Empty;

            var result = await task.GetPropertyValue<T>(Tag);

            if (!result.Result.IsOK())
            {
                events.SendErrorOccurred(this, result.Result);
                return ValueResult<T>.Empty;
            }

            var enumeration = await GetEnumeration();
            int index = enumeration.Hardcoded.IndexOf(result.Value);
            if (index < 0)
            {
                events.SendErrorOccurred(this, result.Result);
                return ValueResult<T>.Empty;
            }
            else
                return new(result.Value, enumeration.Localized[index]);
        }

        /// <summary>
        /// Sets hardcoded property value.
        /// </summary>
        /// <param name="val">Value to set.</param>
        public async Task SetHardcoded(T val)
        {
            if (!await IsSupported())
                return;

            var result = await task.SetPropertyValue(Tag, val);

            if (!result.IsOK())
                events.SendErrorOccurred(this, result);
        }
    }
}
