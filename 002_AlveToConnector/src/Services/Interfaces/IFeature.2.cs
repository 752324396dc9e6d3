#region

#endregion

using AlveTo.Connector.Models;

namespace AlveTo.Connector.Services.Interfaces
{
    public interface IFeature
    {
        /// <summary>
        /// Position among features.
        /// </summary>
        public int Order { get; }
    }
}
