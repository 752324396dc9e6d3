using System.Collections.Generic;

namespace AlveTo.Gui.Models
{
    /// <summary>
    /// _manifest.json of an update archive: destination path (with '/') to its source in the
    /// archive, or null to delete the destination.
    /// </summary>
    public class UpdaterManifest
    {
        public Dictionary<string, string> changes { get; set; }
    }
}
