using DynamicData.Binding;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Updater;
using Microsoft.Xaml.Behaviors.Core;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Window model for the updater; it lists a fixed set of products, each wrapped in its own row
    /// model.
    /// </summary>
    public class UpdaterWindowViewModel : ReactiveObject, IDisposable
    {
        public ObservableCollection<ProductInfoViewModel> Products { get; }

        public UpdaterWindowViewModel()
        {
            // Exactly two rows, the connector and UjApi, taken from the shared updater service.
            // The order here is the display order.
            Products = new ObservableCollection<ProductInfoViewModel>()
            {
                new ProductInfoViewModel(App.Current.UpdaterService.ConnectorProduct),
                new ProductInfoViewModel(App.Current.UpdaterService.UjApiProduct),
            };
        }

        public void Dispose()
        { }

        /// <summary>
        /// Row model for one product. It mirrors the product's observable state and forwards user
        /// actions to it.
        /// </summary>
        public class ProductInfoViewModel : ReactiveObject
        {
            UpdaterProduct _product;
            [Reactive] public string Title { get; set; }
            [Reactive] public string Description { get; set; }
            /// <summary>
            /// CurrentVersion and CanSeparate are read straight from the product and raise no
            /// change notification, so the view sees their value at binding time.
            /// </summary>
            public string CurrentVersion => _product.CurrentVersion;
            public bool CanSeparate => _product.CanSeparate;

            [ObservableAsProperty] public string ActualVersion { get; }
            public ICommand DownloadCommand { get; }
            public ICommand CancelDownloadCommand { get; }
            public ICommand InstallCommand { get; }
            public ICommand UninstallCommand { get; }
            [ObservableAsProperty] public int DownloadPercent { get; }
            [ObservableAsProperty] public UpdaterProductState State { get; }

            public ProductInfoViewModel(UpdaterProduct product)
            {
                _product = product;
                DownloadCommand = new ActionDelegateCommand(() => _product.StartDownloadUpdate());
                CancelDownloadCommand = new ActionDelegateCommand(() => _product.CancelDownload());
                InstallCommand = new ActionCommand(InstallAction);
                UninstallCommand = new ActionCommand(UninstallAction);
                
                // WhenValueChanged emits the current value first and then each change, so these
                // properties are filled before the first render.
                _product.WhenValueChanged(m => m.ActualVersion)
                    .ToPropertyEx(this, x => x.ActualVersion);
                _product.WhenValueChanged(m => m.DownloadPercent)
                    .ToPropertyEx(this, x => x.DownloadPercent);
                _product.WhenValueChanged(m => m.State)
                    .ToPropertyEx(this, x => x.State);

                // Title and Description are picked by reference identity with the service's
                // products. Any other product leaves both null.
                if (_product == App.Current.UpdaterService.ConnectorProduct)
                {
                    Title = "Cysalix Connector";
                    Description = "Основное ядро что то там";
                }
                else if (_product == App.Current.UpdaterService.UjApiProduct)
                {
                    Title = "UjApi";
                    Description = "Дополнение, которое требуется для игры в Uj патчи";
                }
            }

            /// <summary>
            /// Installs only after the user confirms. The completion message appears only when
            /// InstallUpdate returns true; a false result shows nothing.
            /// </summary>
            public void InstallAction()
            {
                if (HandyControl.Controls.MessageBox.Show("Обновление может прервать работу коннектора или связанных с ним компонентов. Продложить?", "Обновление", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    if (App.Current.UpdaterService.InstallUpdate(_product))
                    {
                        HandyControl.Controls.MessageBox.Show("Обновление завершено", "Обновление", MessageBoxButton.OK);
                    }
                }
            }

            public void UninstallAction()
            {
                _product.UninstallProduct();
            }
        }
    }
}
