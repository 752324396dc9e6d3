/*
 * Points the HandyControl language markup extension at this application's language provider.
 */
namespace AlveTo.Gui.Controls {
    public class LangExtension : HandyControl.Tools.Extension.LangExtension {
        public LangExtension() {
            this.Source = AlveTo.Gui.Properties.Langs.LangProvider.Instance;
        }
    }
}
