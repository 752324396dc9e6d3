using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using AlveTo.Gui.Services.Updater;
using NLog;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace AlveTo.Gui.Services
{
    /// <summary>
    /// The two updatable products: this program (the connector) and UjApi. Installing and
    /// uninstalling write a product's bat file and run it with cmd, elevated when a file is locked
    /// or write-protected.
    /// </summary>
    public class UpdaterService : ReactiveObject, IDisposable
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public delegate void ProgressCallback(long totalRead, long expectingBytes);

        public delegate void VersionCallback(string actualVersion);

        public string TempPath => App.Current.TempPath;

        public UpdaterProduct ConnectorProduct { get; }

        public UpdaterProduct UjApiProduct { get; }

        [Reactive]
        public UpdaterProductState ConsensusState { get; private set; }

        public UpdaterService()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            ConnectorProduct = new ConnectorProduct(this);
            UjApiProduct = new UjApiProduct(this);

            this.WhenAnyValue(x => x.ConnectorProduct.State, x => x.UjApiProduct.State)
                .Subscribe(states => ConsensusState = Consensus(states.Item1, states.Item2));
        }

        /// <summary>
        /// The first state of this list that either product is in, else the connector's own
        /// state. UjApi that is not installed (None) takes no part.
        /// </summary>
        private static UpdaterProductState Consensus(UpdaterProductState connector, UpdaterProductState ujApi)
        {
            foreach (var state in new[] { UpdaterProductState.CheckError, UpdaterProductState.Deprecated, UpdaterProductState.DownloadError,
                         UpdaterProductState.Downloading, UpdaterProductState.ReadyToInstall, UpdaterProductState.Checking, UpdaterProductState.NotChecked })
            {
                if (connector == state || ujApi == state)
                    return state;
            }
            return connector;
        }

        /// <summary>
        /// Checks each installed product that is not downloading or waiting to be installed. A
        /// failed check leaves the product in CheckError.
        /// </summary>
        public async Task CheckUpdates()
        {
            foreach (var product in new[] { ConnectorProduct, UjApiProduct })
            {
                if (product.State is UpdaterProductState.None or UpdaterProductState.Downloading or UpdaterProductState.ReadyToInstall)
                    continue;

                product.State = UpdaterProductState.Checking;
                try
                {
                    await product.CheckProductUpdates("main");
                }
                catch (Exception)
                {
                    // logged by the product
                }
            }
        }

        /// <summary>
        /// The connector's bat ends this program and starts it again, so it is not waited for.
        /// </summary>
        public bool InstallUpdate(UpdaterProduct product)
        {
            var bat = product.GetUpdateBat(product.ProductId + "-update.log");
            if (!RunBat(product, bat, "update", product != ConnectorProduct))
                return false;

            product.State = UpdaterProductState.NotChecked;
            _ = CheckUpdates();
            return true;
        }

        public bool UninstallProduct(UpdaterProduct product)
        {
            var bat = product.GetUninstallBat(product.ProductId + "-uninstall.log");
            if (!RunBat(product, bat, "uninstall", true))
                return false;

            product.State = UpdaterProductState.None;
            return true;
        }

        private bool RunBat(UpdaterProduct product, UpdaterBatBuilder bat, string action, bool wait)
        {
            Directory.CreateDirectory(TempPath);
            var batPath = Path.Combine(TempPath, product.ProductId + "-" + action + ".bat");
            // cmd reads a bat file in the console's OEM code page.
            File.WriteAllText(batPath, bat.ToString(), Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage));

            using var process = Utils.RunProcess("cmd", new[] { "/C", batPath }, bat.IsAnyFileLocked || bat.IsAnyFileElevationRequired);
            if (!wait)
                return true;

            process.WaitForExit();
            log.Info($"{product.ProductId} {action} ended with {process.ExitCode}");
            return process.ExitCode == 0;
        }

        public void Dispose()
        {
            ConnectorProduct.Dispose();
            UjApiProduct.Dispose();
        }
    }
}
