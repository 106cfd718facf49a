using System;
using System.Threading.Tasks;
using Ctx.Errors;
using TELSALIA.Logic.TaskWrapper;
using Scan.State;

namespace Scan.PropertyInterface.PropertyTypes
{
    /// <summary>
    /// Class representing a general hardware property readable or writable as a single value.
    /// </summary>
    /// <typeparam name="T">Type of the property.</typeparam>
    public class ValueProperty<T>(ManagedTask task, Events events, string tag)
    {
        private readonly ManagedTask task = task;
        private readonly Events events = events;
        private readonly string tag = tag;

        /// <summary>
        /// Checks if this hardware property is supported on the currently active scanner.
        /// </summary>
        /// <returns>True if supported, false otherwise.</returns>
        public async Task<bool> IsSupported() => await task.IsPropertySupported(tag);

        /// <summary>
        /// Retrieves value of the property.
        /// </summary>
        /// <returns>Value in type of <see cref="T"/>, or null if query failed.</returns>
        public async Task<T?> Get()
        {
            if (!await IsSupported())
                return default;

            var result = await task.GetPropertyValue<T>(tag);

            if (!result.Result.IsOK())
            {
                events.SendErrorOccurred(this, result.Result);
                return default;
            }

            return result.Value;
        }

        /// <summary>
        /// Sets hardcoded property value.
        /// </summary>
        /// <param name="val">Value to set.</param>
        public async Task Set(T val)
        {
            if (!await IsSupported())
                return;

            var result = await task.SetPropertyValue(tag, val);

            if (!result.IsOK())
                events.SendErrorOccurred(this, result);
        }
    }
}
