/*
 * Each product supplies the script part that installs its update, and its own uninstall, which
 * returns whether it succeeded.
 */
using AlveTo.Gui.Models;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Gui.Services.Updater
{
    public abstract partial class UpdaterProduct : ReactiveUI.ReactiveObject, IDisposable
    {
        public abstract UpdaterBatBuilder GetUpdateBatPart();

        public abstract bool UninstallProduct();
    }
}
