using System;
using AlveTo.Gui.Services.Updater;

namespace AlveTo.Gui.Exceptions
{
    /// <summary>
    /// A launch needs this product to be checked and actual first.
    /// </summary>
    public class DeprecatedProductException : Exception
    {
        public UpdaterProduct Product { get; }

        public DeprecatedProductException(UpdaterProduct product) : base($"Product {product.ProductId} is {product.State}")
        {
            Product = product;
        }
    }

    public class InvalidSettingsException : Exception
    {
        public InvalidSettingsException(string message) : base(message)
        {
        }
    }
}
