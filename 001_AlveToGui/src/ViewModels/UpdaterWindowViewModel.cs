/*
 * Backs the updater window with one row for each updatable product: the connector and UjApi
 * products taken from App.Current.UpdaterService. Each ProductInfoViewModel mirrors its
 * UpdaterProduct's state, versions and download progress into read-only observable properties, and
 * derives from State which action buttons are visible. Download and cancel go straight to the
 * product. Install and uninstall ask for confirmation, then call the updater service. Dispose does
 * nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using HandyControl.Controls;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Properties.Langs;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Updater;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using MessageBox = HandyControl.Controls.MessageBox;

namespace AlveTo.Gui.ViewModels;

public class UpdaterWindowViewModel : ReactiveObject, IDisposable
{
    /// <summary>
    /// Built in a field initializer, so App.Current.UpdaterService must exist when this view model
    /// is created. The order of the list puts the connector row first.
    /// </summary>
    public ObservableCollection<ProductInfoViewModel> Products { get; } = new()
    {
        new ProductInfoViewModel(App.Current.UpdaterService.ConnectorProduct),
        new ProductInfoViewModel(App.Current.UpdaterService.UjApiProduct)
    };

    public class ProductInfoViewModel : ReactiveObject
    {
        /// <summary>
        /// The product this row mirrors; it is set once in the constructor.
        /// </summary>
        private UpdaterProduct _product;

        [Reactive] public string Title { get; set; }
        [Reactive] public string Description { get; set; }

        [ObservableAsProperty] public bool DownloadButtonVisible { get; }
        [ObservableAsProperty] public bool CancelDownloadButtonVisible { get; }
        [ObservableAsProperty] public bool InstallButtonVisible { get; }
        [ObservableAsProperty] public bool UninstallButtonVisible { get; }
        [ObservableAsProperty] public string CurrentVersion { get; }
        /// <summary>
        /// A plain pass-through that raises no change notification of its own.
        /// </summary>
        public bool CanSeparate => _product.CanSeparate;
        [ObservableAsProperty] public string ActualVersion { get; }
        [ObservableAsProperty] public int DownloadPercent { get; }
        [ObservableAsProperty] public UpdaterProductState State { get; }
        
        public ICommand DownloadCommand { get; }
        public ICommand CancelDownloadCommand { get; }
        public ICommand InstallCommand { get; }
        public ICommand UninstallCommand { get; }

        public ProductInfoViewModel(UpdaterProduct product)
        {
            _product = product;

            DownloadCommand = new ActionDelegateCommand(() => { _product.StartDownloadUpdate(); });
            CancelDownloadCommand = new ActionDelegateCommand(() => { _product.CancelDownload(); });
            InstallCommand = new ActionDelegateCommand(InstallAction);
            UninstallCommand = new ActionDelegateCommand(UninstallAction);

            // WhenValueChanged emits the current value and then every change. ToPropertyEx feeds
            // that stream into the matching [ObservableAsProperty] property.
            _product.WhenValueChanged(m => m.ActualVersion)
                .ToPropertyEx(this, x => x.ActualVersion);
            
            _product.WhenValueChanged(m => m.DownloadPercent)
                .ToPropertyEx(this, x => x.DownloadPercent);
            
            _product.WhenValueChanged(m => m.State)
                .ToPropertyEx(this, x => x.State);

            // CurrentVersion is not watched itself; it is re-read from the product each time State
            // changes.
            _product.WhenValueChanged(m => m.State)
                .Select(x => _product.CurrentVersion)
                .ToPropertyEx(this, x => x.CurrentVersion);
            
            // The download button shows for None, Deprecated or DownloadError, so a failed
            // download can be started again.
            _product.WhenValueChanged(m => m.State)
                .Select(v => v is (UpdaterProductState.None or UpdaterProductState.Deprecated or UpdaterProductState.DownloadError))
                .ToPropertyEx(this, x => x.DownloadButtonVisible);
            
            _product.WhenValueChanged(m => m.State)
                .Select(v => v is (UpdaterProductState.Downloading))
                .ToPropertyEx(this, x => x.CancelDownloadButtonVisible);
 
            _product.WhenValueChanged(m => m.State)
                .Select(v => v is (UpdaterProductState.ReadyToInstall))
                .ToPropertyEx(this, x => x.InstallButtonVisible);
            
            // WhenAnyValue yields a tuple of (State, CanSeparate). Uninstall shows only when
            // CanSeparate is true and State is none of the five listed. For example, Deprecated
            // with CanSeparate true shows it, while Downloading never does.
            _product.WhenAnyValue(m => m.State, m => m.CanSeparate)
                .Select(v => 
                    (v.Item1 is not (UpdaterProductState.None or UpdaterProductState.Downloading or UpdaterProductState.CheckError or UpdaterProductState.DownloadError or UpdaterProductState.ReadyToInstall))
                    && v.Item2)
                .ToPropertyEx(this, x => x.UninstallButtonVisible);

            // Picks the title by comparing references with the service's two products. Any other
            // product leaves Title and Description null.
            if (_product == App.Current.UpdaterService.ConnectorProduct)
            {
                Title = Lang.UpdaterWindowConnectorTitle;
                Description = Lang.UpdaterWindowConnectorDescription;
            }
            else if (_product == App.Current.UpdaterService.UjApiProduct)
            {
                Title = Lang.UpdaterWindowUjApiTitle;
                Description = Lang.UpdaterWindowUjApiDescription;
            }
        }

        public void InstallAction()
        {
            // Installs only after the user answers Yes. The success message appears only when
            // InstallUpdate returns true; on false nothing more is shown here.
            if (MessageBox.Show(
                    Lang.UpdaterWindowUpdateAbortCaption,
                    Lang.UpdaterWindowUpdateTitle,
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (App.Current.UpdaterService.InstallUpdate(_product))
                {
                    MessageBox.Show(Lang.UpdaterWindowUpdateSuccessCaption, Lang.UpdaterWindowUpdateTitle);
                }
            }
        }

        public void UninstallAction()
        {
            // Follows the same pattern as InstallAction: confirm, call UninstallProduct, and
            // report success only when it returns true.
            if (MessageBox.Show(
                    Lang.UpdaterWindowDeleteAbortCaption,
                    Lang.UpdaterWindowDeleteTitle,
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (App.Current.UpdaterService.UninstallProduct(_product))
                {
                    MessageBox.Show(Lang.UpdaterWindowDeleteSuccessCaption, Lang.UpdaterWindowDeleteTitle);
                }
            }
        }
    } 

    /// <summary>
    /// Releases nothing; the rows' ToPropertyEx subscriptions are not disposed here.
    /// </summary>
    public void Dispose()
    {
    }
}
