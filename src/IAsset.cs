namespace Quaretra
{
    using Newtonsoft.Json;

    /// <summary>
    /// Base class is used for JSON pattern but base class for Android.
    /// </summary>
    public abstract class IAsset
    {
        /// <summary>
        /// Serialized under the field name code as a 16-bit value.
        /// </summary>
        public short code;
    }

    /// <summary>
    /// Base class is used for JSON pattern but base class for Android.
    /// </summary>
    public abstract class IAsset64
    {
        /// <summary>
        /// The 64-bit variant is still read from the JSON key code.
        /// </summary>
        [JsonProperty("code")]
        public long code64;
    }
}
