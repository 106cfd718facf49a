namespace Scan.PropertyInterface.ResultTypes
{
    /// <summary>
    /// Class representing a value with its hardcoded and localized name.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public class ValueResult<T>(T hardcoded, string localized)
    {
        /// <summary>
        /// Empty value instance.
        /// </summary>
        public static ValueResult<T> Empty => new(default!, "");

        /// <summary>
        /// Hardcoded value.
        /// </summary>
        public T Hardcoded { get; } = hardcoded;
        /// <summary>
        /// Localized name matching the hardcoded value.
        /// </summary>
        public string Localized { get; } = localized;
    }
}
