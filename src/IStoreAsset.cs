namespace Quaretra
{
    using Newtonsoft.Json;
    using Proactor;

    /// <summary>
    /// for shop item template
    /// </summary>
    public abstract class IStoreAsset : IAsset, Ext.ITiming, ISorted
    {
        /// <summary>
        /// orderIndex from JSON is used as the sort index.
        /// </summary>
        [JsonProperty("orderIndex")]
        public short index
        {
            get;
            set;
        }

        /// <summary>
        /// The sale start and end times can be null.
        /// </summary>
        [JsonProperty("sellStartAt")]
        public long? timeStartAt
        {
            get;
            set;
        }

        [JsonProperty("sellEndAt")]
        public long? timeEndAt
        {
            get;
            set;
        }

        public int quantity;        //the quantity of a shop item list 
        public int bonusQuantity;
        public short tagIcon;
    }

    /// <summary>
    /// for in-game money purchasing spec
    /// </summary>
    public abstract class IStoreGameMoneyAsset : IStoreAsset
    {
        /// <summary>
        /// Price in in-game currency, as a whole number.
        /// </summary>
        public int price;
    }

    /// <summary>
    /// for in-game money purchasing spec
    /// </summary>
    public abstract class IStoreRealMoneyAsset : IStoreAsset
    {
        /// <summary>
        /// Real-money item: price is a double and matched by sku for the target device.
        /// </summary>
        public string sku;
        public Device targetDevice;
        public double price;
    }
}
