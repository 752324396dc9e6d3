/*
 * Carries a product id and the newer version the update server reported for it.
 */
using NLog;
using System;

namespace AlveTo.Gui.Services.Updater
{
    class UpdaterProductResult
    {
        public string Product { get; set; }
        public string Version { get; set; }

        public UpdaterProductResult(string product, string version)
        {
            Product = product;
            Version = version;
        }
    }
}
